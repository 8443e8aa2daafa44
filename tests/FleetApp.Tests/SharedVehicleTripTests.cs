/*
 * Walks the multi-user account through shared-vehicle trips by typing and tapping on the rendered
 * app screen, then checks what the fleet server stored for the finished trip. Each test signs in,
 * starts a trip through the StartTrip helper and ends it on the Trip report tab. The newest entry
 * of Server.Store.FinishedTrips is then compared against what was entered. A trip left running
 * carries over to a later sign-in, which the third test relies on.
 */
using System;
using System.Linq;
using Xunit;

namespace FleetApp.Tests
{
    /// <summary>
    /// A shared-vehicle trip as the multi-user account drives it: find a vehicle, start, end.
    /// Each test ends the trip it starts, since the server keeps it for the next test.
    /// </summary>
    public class SharedVehicleTripTests : AppTests
    {
        public SharedVehicleTripTests(FleetServerFixture server) : base(server)
        {
        }

        [Fact]
        public void FindStartAndEndATripWithRefuelling()
        {
            // Signing in as "multi" lands on the trip start page, which shows the user's name.
            Assert.Contains("Erik Multi", SignIn("multi").WaitFor("New trip"));
            StartTrip("Varevogn 2");
            var info = Screen.WaitFor("Trip in progress");
            Assert.Contains("Vehicle:  Varevogn 2", info);
            Assert.Contains("tabs: 1 Current trip* | 2 Trip report | 3 Logbook", info);

            Screen.Tab(2);
            Screen.Type("Purpose of the trip", "Delivery to Vejle");
            // Tapping Date opens a date picker and then a time picker, so each WaitFor makes sure
            // its picker is showing before its field is typed into.
            Screen.Tap("Date");
            Screen.WaitFor("Choose date");
            Screen.Type("Date", "2026-12-13");
            Screen.WaitFor("Choose time");
            Screen.Type("Time", "07:30");
            // The chosen date shows in day-month-year form only after both pickers are filled, so
            // this wait confirms the date and time were taken.
            Screen.WaitFor("13-12-2026");
            Screen.Type("Litres", "12.5");
            Screen.Type("Price", "180.50");
            Screen.Tap("End trip");

            // An empty Vehicle ID field shows that the app went back to a fresh trip start page
            // after ending the trip.
            Assert.Contains("[Vehicle ID: ]", Screen.WaitFor("New trip"));
            var stop = Server.Store.FinishedTrips.Last();
            // The vehicle was searched by its name, Varevogn 2, but the server records its numeric
            // module ID.
            Assert.Equal(100102, stop.ModuleId);
            Assert.Equal("Delivery to Vejle", stop.Note);
            // The expected value is built from a DateTime with no kind, so DateTimeOffset applies
            // the local offset and the Unix seconds depend on the machine's time zone.
            Assert.Equal(new DateTimeOffset(new DateTime(2026, 12, 13, 7, 30, 0)).ToUnixTimeSeconds(), stop.Date);
            Assert.Equal(13, stop.Liter);
            Assert.Equal("180.50", stop.Price);
            // The stop time must lie between the trip's start time and the present moment.
            Assert.InRange(stop.StopTimestamp, stop.StartTimestamp, DateTimeOffset.Now.ToUnixTimeSeconds());
            Assert.Empty(Screen.Errors);
        }

        [Fact]
        public void SearchAlertsOnAnEmptyOrUnknownVehicleId()
        {
            SignIn("multi").WaitFor("New trip");
            Screen.Tap("Find vehicle");
            Screen.WaitFor("Please enter a vehicle ID.");
            Screen.Tap("OK");

            Screen.Type("Vehicle ID", "999999");
            Screen.Tap("Find vehicle");
            Screen.WaitFor("No vehicle was found with this ID.");
            Screen.Tap("OK");
            // Once the alert is dismissed, the search form is shown again.
            Assert.Contains("<Find vehicle>", Screen.WaitUntilGone("No vehicle"));
        }

        [Fact]
        public void SignInWithARunningTripOpensItAndEndingWithoutRefuellingSendsNoDate()
        {
            SignIn("multi").WaitFor("New trip");
            // Here the vehicle is found by its numeric ID rather than its name.
            StartTrip("100101");
            Screen.WaitFor("Trip in progress");
            Screen.Tap("Log out");
            Screen.WaitFor("Log in");

            Assert.Contains("Vehicle:  Varevogn 1", SignIn("multi").WaitFor("Trip in progress"));
            Screen.Tab(2);
            Screen.Tap("End trip");
            Screen.WaitFor("New trip");
            var stop = Server.Store.FinishedTrips.Last();
            Assert.Equal(100101, stop.ModuleId);
            // No date was picked, so the stored trip has no date and zero litres.
            Assert.Null(stop.Date);
            Assert.Equal(0, stop.Liter);
            Assert.Empty(Screen.Errors);
        }

        private void StartTrip(string vehicleId)
        {
            Screen.Type("Vehicle ID", vehicleId);
            Screen.Tap("Find vehicle");
            // Waits for the search result to offer Start trip before tapping it.
            Screen.WaitFor("<Start trip>");
            Screen.Tap("Start trip");
        }
    }
}
