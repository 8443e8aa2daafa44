/*
 * Opens the latest-position map through the login page and the menu, as a user would, and checks
 * map regions, pins, the devices drawer and the refresh countdown. OpenMap types the credentials
 * and opens and closes the drawer once so the device list is loaded. It then returns the first
 * render that shows a pin. Settings tests write settings.json into AppData before calling OpenMap.
 * The countdown test changes the shared server store under its Sync lock and restores it in a
 * finally block, so other tests on the same fixture still see the original data.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using FleetApp.Ui.Pages;
using Xunit;

namespace FleetApp.Tests
{
    /// <summary>
    /// The latest-position map opened from the menu, with the devices drawer and the refresh
    /// countdown, as a user does it.
    /// </summary>
    public class PositionMapTests : AppTests
    {
        public PositionMapTests(FleetServerFixture server) : base(server)
        {
        }

        /// <summary>
        /// Replaces any earlier settings.json, so each call holds only the keys given.
        /// </summary>
        private void Settings(string json)
        {
            Directory.CreateDirectory(AppData);
            File.WriteAllText(Path.Combine(AppData, "settings.json"), json);
        }

        /// <summary>
        /// Signs in (ole is Nordfragt's) and taps the position entry of the menu; returns the map
        /// once its pins show.
        /// </summary>
        private string OpenMap(string username = "fuld", string title = "All devices")
        {
            Start().WaitFor("Log in");
            // Only ole belongs to Nordfragt; every other username signs in to Demo.
            Screen.Type("Company", username == "ole" ? "Nordfragt" : "Demo");
            Screen.Type("Username", username);
            // Each password is the username followed by 123, matching the accounts in the data
            // file.
            Screen.Type("Password", username + "123");
            Screen.Tap("Log in");
            Screen.WaitFor("Log out");
            // The drawer loads the devices as it appears, as a user sees before tapping on.
            Screen.Drawer();
            // Lines starting with "> " are device rows, so their appearance means the list has
            // loaded.
            Screen.WaitFor("| > ");
            Screen.Drawer();
            Screen.Tap("Latest position");
            Screen.WaitFor("# " + title);
            // Returns as soon as one pin shows; other pins may still be arriving.
            return Screen.WaitFor("pin ");
        }

        [Fact]
        public void PickingADeviceInTheDrawerShowsItsPinAndShowAllDevicesBringsThemBack()
        {
            // The first pins always fit the map to them all; later ones move it to the first pin.
            OpenMap();
            // All of Demo's devices fit in a region of ±261.8 km. After a single device is picked,
            // the map zooms to ±6 km on its pin.
            var map = Screen.WaitFor("region 56.224,11.052 ±261.8 km");
            Assert.Contains("pin Varevogn 1 #FFFF0000 (Satellites: 11) at 55.676,12.5646", map);
            Assert.Contains("pin Kranbil Aalborg", map);

            Screen.Tap("Devices");
            Assert.Contains("drawer: Devices", Screen.WaitFor("> Varevogn 2"));
            Screen.Tap("Varevogn 2");
            // Waiting for Varevogn 1's pin to go confirms that only the picked device is drawn.
            map = Screen.WaitUntilGone("pin Varevogn 1");
            Assert.Contains("# Varevogn 2", map);
            Assert.Contains("region 55.4,10.406 ±6 km", map);
            Assert.Contains("pin Varevogn 2 #FF0000FF (Satellites: 12) at 55.4002,10.4056", map);
            Assert.DoesNotContain("drawer:", map);

            Screen.Drawer();
            Screen.Tap("Show all devices");
            // Showing all devices again centres on the first pin, Varevogn 1 at 55.6760,12.5646
            // shown rounded, instead of fitting them all.
            Assert.Contains("# All devices", Screen.WaitFor("region 55.676,12.565 ±6 km"));
            Assert.Empty(Screen.Errors);
        }

        [Fact]
        public void TheLastDeviceFocusMovesTheMapToTheLastPin()
        {
            // With MapFocus 1 the map moves to the last pin instead, 57.048,9.922, rather than the
            // first pin used in the previous test.
            Settings("{\"MapFocus\": 1}");
            OpenMap();
            Screen.WaitFor("region 56.224,11.052 ±261.8 km");
            Screen.Drawer();
            Screen.Tap("Show all devices");
            Screen.WaitFor("region 57.048,9.922 ±6 km");
            Assert.Empty(Screen.Errors);
        }

        [Fact]
        public void ADefaultDeviceOpensTheMapOnThatDeviceOnlyEachTime()
        {
            Settings("{\"DefaultDevice\": \"Lastbil Aarhus\"}");
            OpenMap(title: "Lastbil Aarhus");
            var map = Screen.WaitUntilStable();
            Assert.Contains("# Lastbil Aarhus", map);
            // Exactly one rendered line may contain "pin ", the default device's.
            Assert.Single(map.Split('\n'), line => line.Contains("pin "));

            // A single-device account gets that device as its default; the map opens on it again.
            OpenMap("ole", "Trailer Nord");
            // Going back and opening the entry again still lands on ole's only device, with no
            // settings file involved.
            Screen.Back();
            Screen.Tap("Latest position");
            Screen.WaitFor("# Trailer Nord");
            Screen.WaitFor("pin Trailer Nord");
            Assert.Empty(Screen.Errors);
        }

        [Fact]
        public void TheSearchBoxShowsAboveFiveDevicesAndFiltersByAliasOrTrackerId()
        {
            // Demo has six devices, above five, so the drawer has a search box. The lower-case
            // aliases still match the upper-case query.
            OpenMap();
            Screen.Drawer();
            Screen.Type("Search devices", "VAREVOGN");
            var drawer = Screen.WaitUntilGone("> Kranbil Aalborg");
            Assert.Contains("> Varevogn 1", drawer);
            Assert.Contains("> Varevogn 2", drawer);

            // With tracker IDs on, the rows show module IDs 100101 to 100106. The search matches
            // digits inside an ID, while the page title keeps the alias.
            Settings("{\"UseTrackerId\": true}");
            OpenMap();
            Screen.Drawer();
            Assert.Contains("> 100101", Screen.WaitFor("> 100106"));
            Screen.Type("Search devices", "0103");
            Assert.DoesNotContain("> 100101", Screen.WaitUntilStable());
            Screen.Tap("100103");
            Assert.Contains("# Lastbil Aarhus", Screen.WaitUntilGone("pin Varevogn 1"));

            OpenMap("ole", "Trailer Nord");
            Screen.Drawer();
            // Nordfragt has a single device, so its drawer has no search box.
            Assert.DoesNotContain("Search devices", Screen.WaitFor("> 200101"));
            Assert.Empty(Screen.Errors);
        }

        [Fact]
        public void TheCountdownReloadsAfterZeroAndATapPausesAndResumesIt()
        {
            // A 2 s interval lets several reloads happen within the sleeps below.
            Settings("{\"MapRefreshInterval\": 2}");
            OpenMap();
            var latest = Server.Store.Companies.First().Devices.First().Positions.Last();
            var user = Server.Store.Companies.First().Users.First(u => u.Username == "fuld");
            var satellites = latest.Satellites;
            try
            {
                // While the server refuses the session the reloads fail; the next one after that
                // still comes.
                lock (Server.Store.Sync)
                {
                    // The new satellite count only reaches the screen through a successful reload.
                    // The changed password makes the server refuse the session meanwhile.
                    latest.Satellites = 99;
                    user.Password = "changed";
                }
                // 4.5 s spans at least two 2 s reloads, and all of them fail.
                Thread.Sleep(4500);
                Assert.DoesNotContain("Satellites: 99", Screen.Render());
                lock (Server.Store.Sync)
                    user.Password = "fuld123";
                // Once the password is back, the next reload succeeds, so the countdown kept
                // running through the failures.
                Assert.Contains("pin Varevogn 1 #FFFF0000 (Satellites: 99)", Screen.WaitFor("Satellites: 99"));
            }
            finally
            {
                lock (Server.Store.Sync)
                {
                    latest.Satellites = satellites;
                    user.Password = "fuld123";
                }
            }

            // Tapping the countdown's number pauses it. After that, 3 s with no reload keeps the
            // value 99 on screen and TimeUntilRefresh unchanged.
            Screen.Tap("0");
            Screen.WaitFor("{Paused}");
            var left = Screen.Invoke(() => ((LatestPositionMaps)Screen.CurrentPage).ViewModel.TimeUntilRefresh);
            Thread.Sleep(3000);
            Assert.Contains("Satellites: 99", Screen.Render());
            Assert.Equal(left, Screen.Invoke(() => ((LatestPositionMaps)Screen.CurrentPage).ViewModel.TimeUntilRefresh));

            // Resuming reloads the now restored value of 11.
            Screen.Tap("Paused");
            Assert.DoesNotContain("Satellites: 99", Screen.WaitFor("Satellites: 11"));
            Assert.Empty(Screen.Errors);
        }
    }
}
