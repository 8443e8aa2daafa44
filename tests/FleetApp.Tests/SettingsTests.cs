/*
 * Changes settings through the settings page as a user would, then checks what each setting
 * governs: texts, sheets, the drawer and the files in AppData. OpenSettings signs in, optionally
 * with remember me, and waits for the page's "Reset settings" entry. The language test disposes
 * the screen and starts again to show the choices persist across a restart. It then sets the
 * static culture back to English, since later tests read the same resources.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using FleetApp.Head;
using FleetApp.Languages;
using FleetApp.Ui.Controls;
using FleetApp.Ui.Pages;
using Xamarin.Forms;
using Xunit;

namespace FleetApp.Tests
{
    /// <summary>
    /// The settings page as a user changes it, and what each setting then governs.
    /// </summary>
    public class SettingsTests : AppTests
    {
        public SettingsTests(FleetServerFixture server) : base(server)
        {
        }

        private string OpenSettings(string username = "fuld", bool rememberMe = false)
        {
            SignIn(username, rememberMe: rememberMe).WaitFor("Log out");
            Screen.Tap("Settings");
            return Screen.WaitFor("Reset settings");
        }

        [Fact]
        public void TheChosenStartPageAndLanguageFollowARestart()
        {
            try
            {
                // Remember me lets the restart skip the login page and open the chosen start page
                // directly.
                OpenSettings(rememberMe: true);
                Screen.Tap("Start page");
                Screen.Tap("Logbook");
                Screen.Tap("Language");
                Screen.Tap("Da");
                Assert.Contains("{Language}  {Dansk}", Screen.WaitFor("Dansk"));
                // The texts follow the choice at once, not one tap later.
                Screen.Tap("Reset settings");
                // The reset dialog already shows its Danish title right after the language tap.
                Screen.WaitFor("Gendan standard");
                Screen.Tap("Cancel");

                // A new start on a phone set to English.
                Screen.Dispose();
                // The phone culture is English at the restart, yet the toolbar shows "Enheder", so
                // the saved language wins.
                SpeakEnglish();
                Start().WaitFor("toolbar: <Enheder>");
                Assert.IsType<DrivingBookPage>(Screen.CurrentPage);
                Assert.Equal("Enheder", AppResources.Devices);
                Assert.Empty(Screen.Errors);
            }
            finally
            {
                // The resources are static: later tests read English.
                SpeakEnglish();
            }
        }

        private static void SpeakEnglish()
        {
            var english = new CultureInfo("en");
            // Both the Localize locale and AppResources.Culture are set, which puts the shared
            // resources back to English.
            new Localize().SetLocale(english);
            AppResources.Culture = english;
        }

        [Fact]
        public void ThePinSheetOffersSpeedOnlyWithTheSpeedRight()
        {
            // "firma" lacks the speed right, so the pin sheet offers Direction and no Speed.
            OpenSettings("firma");
            Screen.Tap("Map pins");
            var sheet = Screen.WaitFor("<Direction>");
            Assert.DoesNotContain("<Speed>", sheet);
            Screen.Tap("Cancel");

            OpenSettings();
            Screen.Tap("Map pins");
            Screen.WaitFor("<Speed>");
            Screen.Tap("Speed");
            Assert.Contains("{Map pins}  {Speed}", Screen.WaitFor("{Speed}"));
            Assert.Empty(Screen.Errors);
        }

        [Fact]
        public void ResetAsksAndPutsBackTheNamedValuesOnlyOnYes()
        {
            // The page shows the account's remember-me and opening it changes nothing.
            Assert.Contains("Remember me  (off)", OpenSettings());
            // Opening the page left account.json with remember-me false.
            Assert.Contains("\"RememberMe\": false", File.ReadAllText(Path.Combine(AppData, "account.json")));
            Screen.Tap("Map type");
            Screen.Tap("Satellite");
            Screen.Tap("Date format");
            Screen.Tap("Month as text");
            // Sets the slider value directly. It shows as 45, not 47, so the stored interval is
            // stepped.
            Screen.Invoke(() => ((StackLayout) ((ScrollView) ((SettingsPage) Screen.CurrentPage).Content).Content).Children.OfType<SliderExtended>().Single().Value = 47);
            Assert.Contains("Refresh interval (seconds)  45", Screen.WaitFor("{Satellite}"));

            Screen.Tap("Reset settings");
            Screen.WaitFor("Restore defaults");
            Screen.Tap("Cancel");
            // Cancel keeps every changed value.
            var kept = Screen.WaitUntilGone("Restore defaults");
            Assert.Contains("{Map type}  {Satellite}", kept);
            Assert.Contains("Remember me  (off)", kept);

            Screen.Tap("Reset settings");
            Screen.WaitFor("Restore defaults");
            Screen.Tap("OK");
            // OK restores map type Street, interval 30 and remember me on. The date format keeps
            // Month as text, since only the named values are reset.
            var reset = Screen.WaitFor("{Street}");
            Assert.Contains("Refresh interval (seconds)  30", reset);
            Assert.Contains("Remember me  (on)", reset);
            Assert.Contains("{Date format}  {Month as text}", reset);
            Assert.Contains("\"MapType\": 0", File.ReadAllText(Path.Combine(AppData, "settings.json")));
            Assert.Empty(Screen.Errors);
        }

        [Fact]
        public void TheDefaultDeviceIsPickedInTheDrawerWhichTheTrackerIdSwitchesToModuleIds()
        {
            OpenSettings();
            // With tracker IDs shown, the default-device drawer lists module IDs instead of
            // aliases.
            Screen.Toggle("Show tracker ID");
            Screen.Tap("Default device");
            var drawer = Screen.WaitFor("> 100102");
            Assert.DoesNotContain("> Varevogn 2", drawer);
            Screen.Tap("100102");
            // Picking ID 100102 stores Varevogn 2, and the settings row shows its alias.
            Assert.Contains("{Default device}  {Varevogn 2}", Screen.WaitFor("{Varevogn 2}"));

            Screen.Toggle("Show tracker ID");
            // Turning the switch off makes the drawer list aliases again.
            Screen.Drawer();
            Assert.DoesNotContain("> 100102", Screen.WaitFor("> Varevogn 2"));
            Assert.Empty(Screen.Errors);
        }
    }
}
