/*
 * Drives the app's history map on a simulated phone against the in-process fleet server and checks
 * what the screen shows. Pin counts are checked against what the server's own store returns for
 * the same range. HistoryMapTests covers the rights and consent dialogs, the From/To date prompts,
 * a default device read from settings.json and the pin texts. Its static Pins and WaitForPins
 * helpers count rendered "pin " lines and are reused by HistoryMapThresholdTests. That class runs
 * against ManyPositionsServer, which starts a separate server on a temporary data file holding
 * fixed numbers of positions per day, so each warning threshold can be crossed by picking an end
 * date.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using FleetApp.Core;
using Xunit;

namespace FleetApp.Tests
{
    /// <summary>
    /// The history map from the menu: rights, device choice, the date range and the pins.
    /// </summary>
    public class HistoryMapTests : AppTests
    {
        public HistoryMapTests(FleetServerFixture server) : base(server)
        {
        }

        [Fact]
        public void ADeviceAndARangeFromTheDatePromptsShowItsPositionsAsPins()
        {
            // The "Log out" entry appearing is taken as the sign that sign-in reached the menu.
            SignIn().WaitFor("Log out");
            Screen.Tap("History");
            var page = Screen.WaitFor("# History");
            // Before a device is picked, the map sits on its default region and the range is today
            // from 00:00 to 23:59, with no pins drawn.
            Assert.Contains("Map Street, region 56.26,9.5 ±227.7 km", page);
            Assert.Contains("{" + DateTime.Today.ToString("dd-MM-yyyy") + " 00:00}  {To}  {" + DateTime.Today.ToString("dd-MM-yyyy") + " 23:59}", page);
            Assert.DoesNotContain(" pin ", page);

            // With no device chosen, a new date opens the drawer instead of loading.
            Screen.Tap("To");
            // The prompt takes yyyy-MM-dd, while the labels show dd-MM-yyyy, the format used when
            // no Dateformat is set.
            Screen.Type("Date", "2026-12-02");
            Screen.WaitFor("drawer: Devices");
            Screen.Tap("From");
            Screen.Type("Date", "2026-12-01");
            Screen.Tap("Varevogn 1");
            // The expected count asks the store for 1 December 00:00:00 through 2 December
            // 23:59:59, the whole minute the To label shows as 23:59.
            var pins = Expected(new DateTime(2026, 12, 1), new DateTime(2026, 12, 2, 23, 59, 59));
            Screen.WaitFor("pin Varevogn 1");
            // Counting waits until the loading text is gone, so pins still being added are not
            // missed.
            Assert.Equal(pins, Pins(Screen.WaitUntilGone("Loading positions")));

            // A double tap asks for the time as well.
            Screen.DoubleTap("To");
            // The double tap adds a Time prompt after the Date prompt, so To becomes 1 December
            // 12:00 and the expected range shrinks to the morning of that day.
            Screen.Type("Date", "2026-12-01");
            Screen.Type("Time", "12:00");
            Screen.WaitFor("{01-12-2026 12:00}");
            pins = Expected(new DateTime(2026, 12, 1), new DateTime(2026, 12, 1, 12, 0, 0));
            // WaitForPins polls because the old pins stay on screen until the reload for the new
            // range finishes.
            Assert.Equal(pins, WaitForPins(Screen, pins));
            Assert.Empty(Screen.Errors);
        }

        [Fact]
        public void TheDefaultDeviceLoadsAtOnceAndTheLabelsFollowTheDateFormat()
        {
            Directory.CreateDirectory(AppData);
            // Dateformat 0 gives labels like "01 Dec 2026", checked below with the "dd MMM yyyy"
            // pattern.
            File.WriteAllText(Path.Combine(AppData, "settings.json"), "{\"DefaultDevice\": \"Lastbil Aarhus\", \"Dateformat\": 0}");
            SignIn().WaitFor("Log out");
            // Opening and closing the drawer loads the devices, so the default device can be found
            // by name.
            Screen.Drawer();
            Screen.WaitFor("Lastbil Aarhus");
            Screen.Drawer();

            Screen.Tap("History");
            // The month name depends on the current culture, so the expected label is formatted
            // through Screen.Invoke, where the app renders.
            var today = Screen.Invoke(() => DateTime.Today.ToString("dd MMM yyyy"));
            Assert.Contains("{" + today + " 00:00}", Screen.WaitFor("# Lastbil Aarhus"));
            Screen.WaitUntilGone("Loading positions");
            Screen.Tap("From");
            Screen.Type("Date", "2026-12-01");
            Screen.WaitFor("pin Lastbil Aarhus");
            // Unlike the first test, a new date loads at once and opens no drawer, because the
            // default device is already chosen.
            Assert.DoesNotContain("drawer:", Screen.WaitUntilStable());
            Assert.Contains("{" + Screen.Invoke(() => new DateTime(2026, 12, 1).ToString("dd MMM yyyy")) + " 00:00}", Screen.Render());
            Assert.Empty(Screen.Errors);
        }

        [Fact]
        public void HistoryNeedsTheRightAndLoggedLookupsNeedConsent()
        {
            // The "kort" account lacks the history right, so the menu entry only shows an alert.
            SignIn("kort").WaitFor("Log out");
            Screen.Tap("History");
            Screen.WaitFor("This feature is not available for your account.");
            Screen.Tap("OK");

            // The "bekraeft" account is warned that lookups are logged. Cancel returns to the
            // menu, and the warning comes back on every later try.
            SignIn("bekraeft").WaitFor("Log out");
            Screen.Tap("History");
            Screen.WaitFor("Lookups are logged for your account.");
            Screen.Tap("Cancel");
            Assert.StartsWith("# Menu", Screen.WaitUntilStable());
            Screen.Tap("History");
            Screen.WaitFor("Lookups are logged for your account.");
            Screen.Tap("OK");
            Screen.WaitFor("# History");
            Assert.Empty(Screen.Errors);
        }

        [Fact]
        public void PinsShowTheSpeedWithTheSpeedRightOrTurnToTheDirection()
        {
            Directory.CreateDirectory(AppData);
            // Speed for an account with the right and one without it, then Direction.
            var cases = new[]
            {
                (1, "fuld", "(Satellites: 6, 99 km/h) at 55.6614,12.3211"),
                (1, "firma", "(Satellites: 6) at 55.6614,12.3211"),
                (2, "fuld", "(Satellites: 6) at 55.6797,12.5675 turned 263")
            };
            // Each case writes settings.json before signing in, so the pin appearance takes effect
            // for that sign-in.
            foreach (var (appearance, username, pin) in cases)
            {
                File.WriteAllText(Path.Combine(AppData, "settings.json"), "{\"MapPinAppearance\": " + appearance + "}");
                SignIn(username).WaitFor("Log out");
                Screen.Tap("History");
                Screen.WaitFor("# History");
                Screen.Tap("From");
                Screen.Type("Date", "2026-12-01");
                Screen.Tap("Varevogn 1");
                Screen.WaitFor("pin Varevogn 1");
                // Varevogn 1's pin colour is #FFFF0000. With the Direction appearance the speed is
                // left out and "turned" gives the heading.
                Assert.Contains("pin Varevogn 1 #FFFF0000 " + pin, Screen.WaitUntilGone("Loading positions"));
            }
            Assert.Empty(Screen.Errors);
        }

        private int Expected(DateTime from, DateTime to)
        {
            // Uses the same store the server answers from, so the expected count follows the data
            // file rather than a fixed number.
            var device = Server.Store.Companies[0].Devices.Single(d => d.Alias == "Varevogn 1");
            return Server.Store.History(device, from.ToEpochSeconds(), to.ToEpochSeconds()).Count;
        }

        internal static int Pins(string screen)
        {
            // A line counts as a pin only if its text, after leading spaces, starts with "pin ". A
            // screen with none gives 0.
            return screen.Split('\n').Count(line => line.TrimStart().StartsWith("pin "));
        }

        /// <summary>
        /// Polls until the map shows count pins (at most 10 s); returns the pins shown then.
        /// </summary>
        internal static int WaitForPins(Phone.Screen screen, int count)
        {
            // There are at most 200 tries 50 ms apart, 10 s in all. The last render is counted
            // even on timeout, so a failing assert shows the real number.
            for (var i = 0; i < 200 && Pins(screen.Render()) != count; i++)
                Thread.Sleep(50);
            return Pins(screen.Render());
        }
    }

    /// <summary>
    /// The stand-in server with Varevogn 1's positions replaced: 499 on 1 December, 1 on the 2nd,
    /// 2500 on the 3rd and 1 on the 4th (local days).
    /// </summary>
    public class ManyPositionsServer : FleetServerFixture
    {
        /// <summary>
        /// Write() runs before the base constructor starts the server on the new file. By the time
        /// this body deletes the temporary folder, the server is already running.
        /// </summary>
        public ManyPositionsServer() : base(Write())
        {
            Directory.Delete(Path.GetDirectoryName(DataFile), true);
        }

        private static string Write()
        {
            var data = JsonNode.Parse(File.ReadAllText(DefaultDataFile));
            // Only the first device of the first company gets the replaced positions. The other
            // devices keep their data.
            var device = data["companies"][0]["devices"][0];
            var positions = new JsonArray();
            foreach (var (day, count) in new[] { (1, 499), (2, 1), (3, 2500), (4, 1) })
            {
                for (var i = 0; i < count; i++)
                {
                    // Each day starts at 06:00 local time with positions 10 s apart. For example,
                    // the 2500th on the 3rd is 24990 s later, at 12:56:30, so every position stays
                    // on its local day. Times are stored in UTC in an invariant format.
                    var time = new DateTime(2026, 12, day, 6, 0, 0, DateTimeKind.Local).AddSeconds(i * 10).ToUniversalTime();
                    positions.Add(new JsonObject { ["time"] = time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), ["lat"] = 55.6 + i * 0.0001, ["lon"] = 12.5, ["satellites"] = 8 });
                }
            }
            device["positions"] = positions;
            // A fresh folder per fixture keeps two instances from writing the same file.
            var folder = Path.Combine(Path.GetTempPath(), "fleetapp-many-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "fleet-data.json"), data.ToJsonString());
            return Path.Combine(folder, "fleet-data.json");
        }
    }

    /// <summary>
    /// 500 or more positions ask before drawing; more than 3000 alert and draw nothing.
    /// </summary>
    public class HistoryMapThresholdTests : AppTests, IClassFixture<ManyPositionsServer>
    {
        public HistoryMapThresholdTests(ManyPositionsServer server) : base(server)
        {
            // Every fixture sets the same FLEET_API_ROOT when it starts, so each test instance
            // points it back at this server.
            Environment.SetEnvironmentVariable("FLEET_API_ROOT", server.Root);
        }

        [Fact]
        public void ManyPositionsAskFirstAndTooManyDrawNothing()
        {
            // 1 to 4 December holds 499 + 1 + 2500 + 1 = 3001 positions, more than 3000, so the
            // app alerts and draws no pins.
            SignIn().WaitFor("Log out");
            Screen.Tap("History");
            Screen.WaitFor("# History");
            Screen.Tap("To");
            Screen.Type("Date", "2026-12-04");
            Screen.Tap("From");
            Screen.Type("Date", "2026-12-01");
            Screen.Tap("Varevogn 1");
            Screen.WaitFor("There are too many positions to show.");
            Screen.Tap("OK");
            Assert.Equal(0, HistoryMapTests.Pins(Screen.WaitUntilGone("Loading positions")));

            // Only the To date changes, and From stays on 1 December. That gives 499 + 1 + 2500 =
            // 3000 positions, which is at least 500 and not above 3000, so the app asks first, and
            // OK draws all of them.
            Load("2026-12-03");
            Screen.WaitFor("Show them anyway?");
            Screen.Tap("OK");
            Assert.Equal(3000, HistoryMapTests.Pins(Screen.WaitUntilGone("Loading positions")));

            // 1 to 2 December is 500 positions, still enough to ask. Cancel leaves the previous
            // 3000 pins on the map.
            Load("2026-12-02");
            Screen.WaitFor("Show them anyway?");
            Screen.Tap("Cancel");
            Assert.Equal(3000, HistoryMapTests.Pins(Screen.WaitUntilGone("Loading positions")));

            // 1 December alone is 499 positions, below 500, so they are drawn without a question.
            Load("2026-12-01");
            Assert.Equal(499, HistoryMapTests.WaitForPins(Screen, 499));
            Assert.DoesNotContain("+ ", Screen.WaitUntilStable());
            Assert.Empty(Screen.Errors);
        }

        /// <summary>
        /// Changes the To date only, so each call shrinks or grows the range from the From date
        /// already set.
        /// </summary>
        private void Load(string to)
        {
            Screen.Tap("To");
            Screen.Type("Date", to);
        }
    }
}
