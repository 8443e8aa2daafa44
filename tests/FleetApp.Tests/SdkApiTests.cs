/*
 * Calls each SDK API class directly against the shared fixture server and compares the answers
 * with the server's FleetStore. Every test signs in first, because the later calls depend on the
 * key and token that sign-in leaves in the SDK. Ranges are passed as strings of UTC epoch seconds.
 * For example, Dec2 to Dec2 + 86399 covers 2 December from 00:00:00 to 23:59:59 UTC. The
 * multi-user tests sign in as "multi" and start or end trips on the service van, and the server
 * records finished trips in its store.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using FleetApp.Sdk.Enums;
using FleetApp.Sdk.Exceptions;
using FleetApp.Sdk.Implementations;
using FleetApp.Sdk.Parameters;
using Xunit;

namespace FleetApp.Tests
{
    /// <summary>
    /// One test per SDK call, through the SDK's own API classes against the stand-in server.
    /// </summary>
    public class SdkApiTests : IClassFixture<FleetServerFixture>
    {
        /// <summary>
        /// Module IDs from the fixture data. Van1 is the device aliased Varevogn 1.
        /// </summary>
        private const long Van1 = 100101;
        private const long Van2 = 100102;
        private const long ServiceVan = 100104;
        private static readonly long Dec2 = new DateTimeOffset(2026, 12, 2, 0, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds();
        /// <summary>
        /// 10 December at 08:00 UTC is the start time used for the multi-user trips.
        /// </summary>
        private static readonly long Dec10 = new DateTimeOffset(2026, 12, 10, 8, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds();
        private readonly FleetServerFixture _server;

        public SdkApiTests(FleetServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public async Task SignInSetsTheHeadersAndDeauthenticateDropsThem()
        {
            var account = await _server.SignIn();
            Assert.Equal("Anna Fuld", account.Name);
            // "fuld" holds rights 1, 2 and 7. It is not a multi-user account, so MultiUser is
            // null.
            Assert.Equal("1,2,7", account.Rights);
            Assert.Null(account.MultiUser);
            Assert.NotEmpty((await new DeviceApi().GetDevices()).Devices);

            await new AuthenticationApi().Deauthenticate();
            // After Deauthenticate the same call is refused with 403. The SDK throws that as
            // HttpResponseException, keeping the body with its Error_message.
            var refused = await Assert.ThrowsAsync<HttpResponseException>(() => new DeviceApi().GetDevices());
            Assert.Equal(HttpStatusCode.Forbidden, refused.StatusCode);
            Assert.Contains("Error_message", refused.Content);
        }

        [Fact]
        public async Task DevicesAreTheCompanysOwn()
        {
            await _server.SignIn();
            var devices = (await new DeviceApi().GetDevices()).Devices.ToList();
            Assert.Equal(6, devices.Count);
            // All six devices have different colours.
            Assert.Equal(6, devices.Select(d => d.DeviceColor).Distinct().Count());
            Assert.Contains(devices, d => d.Alias == "Varevogn 1" && d.ModuleId == Van1 && d.DeviceColor == ColorLookup.Red);
            Assert.All(devices, d => Assert.NotNull(d.ToDateTime()));
        }

        [Fact]
        public async Task LatestOfAllIsTheNewestPositionOfEachDevice()
        {
            await _server.SignIn();
            var positions = (await new PositionApi().GetAll()).Positions;
            // Six distinct module IDs means exactly one latest position per device.
            Assert.Equal(6, positions.Select(p => p.ModulId).Distinct().Count());
            foreach (var position in positions)
            {
                var device = _server.Store.Companies[0].Devices.Single(d => d.ModuleId == position.ModulId);
                // Each answer's stamp must equal the newest time stored for that device.
                Assert.Equal(device.Positions.Max(p => p.Time), position.TimeStamp);
                Assert.Equal(device.Alias, position.Alias);
            }
        }

        [Fact]
        public async Task LatestOfOneDevice()
        {
            await _server.SignIn();
            var position = (await new PositionApi().Get(new PositionParams { ModuleId = Van2 })).PositionObject;
            Assert.Equal(Van2, position.ModulId);
            // Van2's newest position is on 3 December. The first ten characters of the stamp are
            // its yyyy-MM-dd date.
            Assert.Equal("2026-12-03", position.TimeStamp.Substring(0, 10));
            Assert.False(string.IsNullOrEmpty(position.Address));
        }

        [Fact]
        public async Task HistoryHoldsOnlyStampsInTheRangeInTimeOrder()
        {
            await _server.SignIn();
            // 86399 is one second short of a day, so To is the last second of 2 December.
            var range = new PositionParams { ModuleId = Van1, From = Dec2.ToString(), To = (Dec2 + 86399).ToString() };
            var stamps = (await new PositionApi().GetHistory(range)).Positions.Select(p => p.TimeStamp).ToList();
            Assert.NotEmpty(stamps);
            Assert.All(stamps, s => Assert.StartsWith("2026-12-02 ", s));
            // The stamps are fixed-width yyyy-MM-dd HH:mm:ss text, so ordinal string order is the
            // same as time order.
            Assert.Equal(stamps.OrderBy(s => s, StringComparer.Ordinal), stamps);
        }

        [Fact]
        public async Task LogbookInARangeHoldsItsTripsWithAZeroLengthOne()
        {
            await _server.SignIn();
            var range = new DrivingBookParams { ModuleId = Van1, From = Dec2.ToString(), To = (Dec2 + 86399).ToString() };
            var entries = (await new DrivingBookApi().GetAll(range)).DriversLogList;
            Assert.All(entries, e => Assert.StartsWith("2026-12-02 ", e.TimeStamp));
            // Pairs entry 0 with 1, 2 with 3 and so on. Zip drops a last unpaired entry if the
            // count is odd.
            var trips = entries.Where((e, i) => i % 2 == 0).Zip(entries.Where((e, i) => i % 2 == 1)).ToList();
            Assert.All(trips, t => Assert.Equal((TripAction.Start, TripAction.Stop), (t.First.Type, t.Second.Type)));
            Assert.Contains(trips, t => t.First.Mileage == t.Second.Mileage);
            // At least one trip has the same mileage at start and stop, and at least one has
            // distance.
            Assert.Contains(trips, t => t.Second.Mileage > t.First.Mileage);
        }

        [Fact]
        public async Task LogbookUpdateIsReadBack()
        {
            await _server.SignIn();
            var range = new DrivingBookParams { ModuleId = Van2, From = Dec2.ToString(), To = (Dec2 + 86399).ToString() };
            var first = (await new DrivingBookApi().GetAll(range)).DriversLogList.First();
            // The trip type is sent as the enum's name.
            var update = new DrivingBookUpdateParams { RecId = first.RecId, TripType = TripType.Private.ToString(), TripNote = "Til tandlægen" };

            var answer = (await new DrivingBookApi().UpdateDrivingBookItem(update)).DrivingBookObject;
            var readBack = (await new DrivingBookApi().GetAll(range)).DriversLogList.Single(e => e.RecId == first.RecId);

            Assert.Equal(TripType.Private, answer.TripType);
            Assert.Equal((TripType.Private, "Til tandlægen"), (readBack.TripType, readBack.TripNote));
            // The store keeps Private as the number 1.
            Assert.Equal(1, _server.Store.FindLogEntry(null, first.RecId).TripType);
        }

        [Fact]
        public async Task DeviceSearchFindsByAliasAndByIdOrNothing()
        {
            await _server.SignIn("Demo", "multi", "multi123");
            var api = new MultiUserApi();
            // The search matches an alias in any letter case, or a module ID given as text. No
            // match gives a null MultiDevice, not an error.
            Assert.Equal(Van2, (await api.GetDevice(new SearchParams { Search = "varevogn 2" })).MultiDevice.ModuleId);
            Assert.Equal("Varevogn 1", (await api.GetDevice(new SearchParams { Search = Van1.ToString() })).MultiDevice.Alias);
            Assert.Null((await api.GetDevice(new SearchParams { Search = "Ingen bil" })).MultiDevice);
        }

        [Fact]
        public async Task TripStartIsShownAtTheNextSignIn()
        {
            var account = await _server.SignIn("Demo", "multi", "multi123");
            // No trip is open before registering, so ModuleId is null.
            Assert.Null(account.MultiUser.ModuleId);

            var start = new RegisterParams { ModuleId = ServiceVan, Alias = "Servicebil Vejle", StartDate = Dec10.ToString() };
            var trip = (await new MultiUserApi().RegisterTrip(start)).MultiStart;
            Assert.Equal((ServiceVan, Dec10.ToString()), (trip.ModuleId, trip.StartTimeStamp));

            var again = await _server.SignIn("Demo", "multi", "multi123");
            // Signing in again reports the open trip's module and its start time as a string of
            // epoch seconds.
            Assert.Equal((ServiceVan, Dec10.ToString()), (again.MultiUser.ModuleId, again.MultiUser.StartTimeStamp));
        }

        [Fact]
        public async Task TripStopIsStoredAndEndsTheTrip()
        {
            await _server.SignIn("Demo", "multi", "multi123");
            var api = new MultiUserApi();
            await api.RegisterTrip(new RegisterParams { ModuleId = ServiceVan, Alias = "Servicebil Vejle", StartDate = Dec10.ToString() });
            // The end of the trip is 3600 s after its start, and Date lies 1800 s in. Price is
            // text with a decimal comma, stored as given.
            var end = new EndParams
            {
                ModuleId = ServiceVan, StartTimestamp = (int)Dec10, StopTimestamp = (int)Dec10 + 3600, Note = "Tur til Kolding",
                Date = (int)Dec10 + 1800, Liter = 35, Price = "455,50"
            };

            var answer = (await api.EndTrip(end)).MultiStop;

            // A null ModuleId in the answer means no trip is left open.
            Assert.Null(answer.ModuleId);
            // The trip just ended is the last one in the store's FinishedTrips.
            var stored = _server.Store.FinishedTrips.Last();
            Assert.Equal((ServiceVan, Dec10, Dec10 + 3600), (stored.ModuleId, stored.StartTimestamp, stored.StopTimestamp));
            Assert.Equal(("Tur til Kolding", (long?)Dec10 + 1800, 35, "455,50"), (stored.Note, stored.Date, stored.Liter, stored.Price));
            Assert.Null((await _server.SignIn("Demo", "multi", "multi123")).MultiUser.ModuleId);
        }
    }
}
