/*
 * Exercises app start, sign-in, remembered sign-in and sign-out against the test fleet server,
 * reading the rendered screen text after each step. Some tests write a settings file into AppData
 * or change the connectivity override before signing in. Calling Start again acts as a fresh app
 * launch, which shows whatever sign-in state the previous session left behind.
 */
using System.IO;
using Connectivity.Plugin;
using Xunit;

namespace FleetApp.Tests
{
    /// <summary>
    /// The app's start, sign-in, remembered sign-in and sign-out, as a user does them.
    /// </summary>
    public class StartAndSignInTests : AppTests
    {
        public StartAndSignInTests(FleetServerFixture server) : base(server)
        {
        }

        [Fact]
        public void StartShowsTheLoginPageAndRestoresTheSettings()
        {
            Directory.CreateDirectory(AppData);
            // The settings file is written before Start so the app reads it on launch. After
            // sign-in, the map shows only the default device's pin.
            File.WriteAllText(Path.Combine(AppData, "settings.json"), "{\"StartupPage\": 2, \"DefaultDevice\": \"Lastbil Aarhus\"}");

            var login = Start().WaitFor("Log in");
            Assert.Contains("[Company: ]", login);
            Assert.Contains("[Password: ]", login);
            Assert.Contains("Remember me  (off)", login);
            Assert.Contains("Version  1.0.0.0", login);

            SignIn();
            var map = Screen.WaitFor("pin Lastbil Aarhus");
            Assert.Contains("# Lastbil Aarhus", map);
            Assert.DoesNotContain("pin Varevogn 1", map);
        }

        [Fact]
        public void SignInRefusesEmptyFieldsNoNetworkAndAWrongPassword()
        {
            Start().WaitFor("Log in");
            Screen.Tap("Log in");
            Screen.WaitFor("Please fill in company, username and password.");
            Screen.Tap("OK");

            // Setting Override to false makes the app see no network, so sign-in stops at the No
            // network alert.
            CrossConnectivity.Current.Override = false;
            SignIn();
            Screen.WaitFor("No network");
            Screen.Tap("OK");
            // Clearing the override before the next attempt lets the wrong-password check reach
            // the server.
            CrossConnectivity.Current.Override = null;

            // Only the password is changed; the company and username typed earlier stay in place.
            Screen.Type("Password", "wrong");
            Screen.Tap("Log in");
            Screen.WaitFor("Wrong company, username or password.");
            Screen.Tap("OK");
            Assert.Contains("<Log in>", Screen.Render());
        }

        [Fact]
        public void SignInOpensTheMenuWithTheDrawerAndSignOutReturnsToLogin()
        {
            var menu = SignIn().WaitFor("Log out");
            Assert.Contains("{History}", menu);
            Assert.Contains("{Logbook}", menu);
            Assert.Contains("{Settings}", menu);
            // The first Drawer call opens the side drawer listing vehicles, and the second closes
            // it again.
            Screen.Drawer();
            Assert.Contains("> Kranbil Aalborg", Screen.WaitFor("Kranbil Aalborg"));
            Screen.Drawer();

            Screen.Tap("Log out");
            // After sign-out, the login page keeps the company that was entered.
            Assert.Contains("[Company: Demo]", Screen.WaitFor("Log in"));
        }

        [Fact]
        public void AMultiUserAccountOpensTheTripStartPage()
        {
            SignIn("multi");
            Assert.Contains("Erik Multi", Screen.WaitFor("New trip"));
        }

        [Fact]
        public void ARememberedAccountSkipsTheLoginPageAtTheNextStart()
        {
            SignIn(rememberMe: true).WaitFor("Log out");
            // With Remember me on, a new start goes straight past the login page.
            Start().WaitFor("Log out");
            Screen.Tap("Log out");
            var login = Screen.WaitFor("Log in");
            Assert.Contains("[Password: *******]", login);
            Assert.Contains("Remember me  (on)", login);

            // Remember me is still on from the last sign-in.
            SignIn("multi").WaitFor("New trip");
            // A remembered multi-user account opens directly on the trip start page.
            Start().WaitFor("New trip");
        }

        [Fact]
        public void AnAccountNotRememberedShowsTheFilledLoginPageAtTheNextStart()
        {
            SignIn().WaitFor("Log out");
            // Without Remember me, a new start keeps the company and username but clears the
            // password.
            var login = Start().WaitFor("Log in");
            Assert.Contains("[Company: Demo]", login);
            Assert.Contains("[Username: fuld]", login);
            Assert.Contains("[Password: ]", login);
        }
    }
}
