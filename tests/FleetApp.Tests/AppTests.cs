using System;
using System.IO;
using Connectivity.Plugin;
using FleetApp.Head;
using Phone;
using Xunit;

namespace FleetApp.Tests
{
    /// <summary>
    /// Starts the head's own classes on the stand-in phone against the stand-in server, with the
    /// app's saved state in a folder of the test's own.
    /// </summary>
    public abstract class AppTests : IClassFixture<FleetServerFixture>, IDisposable
    {
        private readonly string _dataHome = Path.Combine(Path.GetTempPath(), "fleetapp-app-" + Guid.NewGuid().ToString("N"));

        protected AppTests(FleetServerFixture server)
        {
            Server = server;
            Directory.CreateDirectory(_dataHome);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);
        }

        protected FleetServerFixture Server { get; }

        protected Screen Screen { get; private set; }

        /// <summary>
        /// The folder the app keeps its settings and account in.
        /// </summary>
        protected string AppData => Path.Combine(_dataHome, "FleetApp");

        /// <summary>
        /// Starts the app anew, as a user opening it again.
        /// </summary>
        protected Screen Start()
        {
            Screen?.Dispose();
            Screen = Program.Start();
            return Screen;
        }

        /// <summary>
        /// Starts the app and signs in from the login page; the next page is not awaited.
        /// </summary>
        protected Screen SignIn(string username = "fuld", string password = null, bool rememberMe = false)
        {
            Start().WaitFor("Log in");
            Screen.Type("Company", "Demo");
            Screen.Type("Username", username);
            Screen.Type("Password", password ?? username + "123");
            if (rememberMe)
                Screen.Toggle("Remember me");
            Screen.Tap("Log in");
            return Screen;
        }

        public void Dispose()
        {
            Screen?.Dispose();
            CrossConnectivity.Current.Override = null;
            Directory.Delete(_dataHome, true);
        }
    }
}
