using System.IO;
using System.Linq;
using FleetApp.Core.ViewModels;
using FleetApp.Ui.Pages;
using Xunit;

namespace FleetApp.Tests
{
    /// <summary>
    /// The driving book (trip logbook) from the menu: rows and totals, trip type and note edits.
    /// </summary>
    public class DrivingBookTests : AppTests
    {
        public DrivingBookTests(FleetServerFixture server) : base(server)
        {
        }

        /// <summary>
        /// A null device leaves the device to the app, as a saved default device does in the last
        /// test. The From date goes in as 2026-12-01, and the day header is awaited so the trips
        /// for that period have loaded before any check.
        /// </summary>
        private void OpenLogbook(string username, string device)
        {
            SignIn(username).WaitFor("Log out");
            Screen.Tap("Logbook");
            Screen.WaitFor("No trips in this period.");
            if (device != null)
            {
                Screen.Drawer();
                Screen.WaitFor(device);
                Screen.Tap(device);
            }
            Screen.WaitUntilGone("Loading trips");
            Screen.Tap("From");
            Screen.Type("Date", "2026-12-01");
            Screen.WaitFor("Tuesday 01-12-2026");
        }

        /// <summary>
        /// The page and its view model belong to the UI thread, so they are read through
        /// Screen.Invoke. The cast throws if the current page is not the logbook, for example while
        /// a trip is still open.
        /// </summary>
        private DrivingBookViewModel Logbook => Screen.Invoke(() => ((DrivingBookPage)Screen.CurrentPage).ViewModel);

        [Fact]
        public void ALogbookShowsTheTripsAndTotalsAndSavesAnEditedNote()
        {
            OpenLogbook("fuld", "Varevogn 2");
            Screen.Tap("To");
            Screen.Type("Date", "2026-12-03");
            var book = Screen.WaitFor("276.6 km");
            Assert.Contains("# Varevogn 2", book);
            // 235 minutes over three days shows as days.hours:minutes, 0.03:55, and the view model
            // check below asserts the same total.
            Assert.Contains("0.03:55  Total  276.6 km", book);
            Assert.Contains("## {Wednesday 02-12-2026}  > 06:45  Vestergade 70, 5000 Odense C  0.00:45  {Business}  54.8 km | 07:31 | Algade 6, 5500 Middelfart", book);
            Assert.Contains("> 13:30  Algade 6, 5500 Middelfart  0.00:46  {Other}  54.8 km | 14:16 | Vestergade 70, 5000 Odense C", book);
            Assert.Equal(6, Logbook.DriversLogCollection.Count);
            Assert.Equal(235, (int)Logbook.TimeTotal.TotalMinutes);

            Screen.Tap("Thursday 03-12-2026");
            Screen.WaitFor("Go to date");
            Screen.Tap("Thursday 03-12-2026");

            Screen.Tap("13:30  Gerritsgade");
            // The note editor is open once its character counter is shown. Type with an empty
            // label goes to that unlabelled note field.
            Screen.WaitFor("/200 tegn");
            Screen.Type("", "Retur\nfra Svendborg");
            Screen.Tap("Save");
            Screen.WaitFor("Saved");
            // The server gets the newline as a space, while the list below keeps the note exactly
            // as typed.
            Assert.Equal("Retur fra Svendborg", Server.Store.FindLogEntry(null, 17).Note);
            Screen.Back();
            Screen.WaitFor("Total");
            Assert.Equal("Retur\nfra Svendborg", Logbook.DriversLogCollection[1].TripNote);

            // Back from the trip, the drawer still picks the device whose trips show.
            Screen.Drawer();
            Screen.Tap("Varevogn 1");
            Assert.Contains("# Varevogn 1", Screen.WaitFor("0.03:27  Total  243 km"));
            Assert.Empty(Screen.Errors);
        }

        [Fact]
        public void TheTripTypeSheetLeavesOutOtherOnlyWhenTheAccountHasItDisabled()
        {
            // TripType 1 on server entry 29 is the Private choice made on the sheet.
            OpenLogbook("fuld", "Lastbil Aarhus");
            Screen.Tap("Business");
            Assert.Contains("<Other>", Screen.WaitFor("Trip type"));
            Screen.Tap("Private");
            Screen.WaitUntilGone("Saving trip");
            Screen.WaitUntilStable();
            Assert.Equal(1, Server.Store.FindLogEntry(null, 29).TripType);
            Assert.Contains("{Private}  43.3 km | 08:37", Screen.Render());

            // The second OpenLogbook starts the app anew, signing in as an account that has Other
            // disabled. Other must then be missing both in the list's sheet and on the trip's own
            // page.
            OpenLogbook("firma", "Lastbil Aarhus");
            Screen.Tap("Business");
            Assert.DoesNotContain("<Other>", Screen.WaitFor("Trip type"));
            Screen.Tap("Cancel");
            Screen.Tap("15:10  Torvegade");
            Screen.WaitFor("/200 tegn");
            Screen.Tap("Business");
            var sheet = Screen.WaitFor("Trip type");
            Assert.Contains("<Private>", sheet);
            Assert.DoesNotContain("<Other>", sheet);
            Assert.Empty(Screen.Errors);
        }

        [Fact]
        public void ADefaultDeviceOpensWithItsTripsAndALongNoteDeclinedSavesNothing()
        {
            Directory.CreateDirectory(AppData);
            // A saved DefaultDevice makes the logbook open on that device without using the
            // drawer.
            File.WriteAllText(Path.Combine(AppData, "settings.json"), "{\"DefaultDevice\": \"Varevogn 1\"}");
            OpenLogbook("fuld", null);
            Assert.Contains("# Varevogn 1", Screen.Render());

            Screen.Tap("14:05  Algade");
            Screen.WaitFor("/200 tegn");
            // 230 characters against the 200 limit gives the "30 characters over the limit"
            // prompt. Cancelling it must leave server entry 3 with its empty note.
            Screen.Type("", new string('x', 230));
            Screen.Tap("Save");
            Screen.WaitFor("30 characters over the limit");
            Screen.Tap("Cancel");
            Screen.WaitUntilStable();
            Assert.DoesNotContain("Saved", Screen.Render());
            Assert.Equal("", Server.Store.FindLogEntry(null, 3).Note);

            // A save the server refuses shows its error, not success, and the list keeps the old note.
            var user = Server.Store.Companies.First().Users.First(u => u.Username == "fuld");
            try
            {
                // The store is shared with the server's thread, hence the lock. Changing the
                // password makes the server refuse the next save, and the finally block puts it
                // back even if a wait fails.
                lock (Server.Store.Sync)
                    user.Password = "changed";
                Screen.Type("", "Kort");
                Screen.Tap("Save");
                Screen.WaitFor("<OK>");
                Screen.WaitUntilStable();
            }
            finally
            {
                lock (Server.Store.Sync)
                    user.Password = "fuld123";
            }
            Assert.DoesNotContain("Saved", Screen.Render());
            Screen.Tap("OK");
            Screen.Back();
            Screen.WaitFor("Total");
            Assert.Equal("", Logbook.DriversLogCollection.Single(t => t.RecId == 3).TripNote);
            Assert.Empty(Screen.Errors);
        }
    }
}
