using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using FleetApp.Sdk.Dto;
using FleetApp.Sdk.Implementations;
using FleetApp.Sdk.Parameters;
using FleetServer;
using Xunit;

namespace FleetApp.Tests
{
    /// <summary>
    /// Starts stubs/FleetServer in this process on a free loopback port with a fresh copy of the
    /// data, and points FLEET_API_ROOT at it until disposed. Use it as a class fixture, or join
    /// the "FleetServer" collection to share one server.
    /// </summary>
    public class FleetServerFixture : IDisposable
    {
        private readonly string _previousRoot;

        public FleetServerFixture()
            : this(DefaultDataFile)
        {
        }

        protected FleetServerFixture(string dataFile)
        {
            DataFile = dataFile;
            Port = FreePort();
            Host = FleetServerApp.Start(dataFile, "http://127.0.0.1:" + Port);
            Root = "http://127.0.0.1:" + Port + "/Fleet/";
            _previousRoot = Environment.GetEnvironmentVariable("FLEET_API_ROOT");
            Environment.SetEnvironmentVariable("FLEET_API_ROOT", Root);
        }

        /// <summary>
        /// The copy of stubs/FleetServer/fleet-data.json placed beside the test assembly.
        /// </summary>
        public static string DefaultDataFile => Path.Combine(AppContext.BaseDirectory, "fleet-data.json");

        public string DataFile { get; }

        public int Port { get; }

        /// <summary>
        /// The value FLEET_API_ROOT holds, e.g. http://127.0.0.1:PORT/Fleet/.
        /// </summary>
        public string Root { get; }

        public FleetServerHost Host { get; }

        /// <summary>
        /// The server's data: accounts, devices, logbooks and finished multi-user trips.
        /// </summary>
        public FleetStore Store => Host.Store;

        /// <summary>
        /// Signs in through the SDK, which stores the key and token for the calls that follow.
        /// </summary>
        public Task<AuthenticationDto> SignIn(string company = "Demo", string username = "fuld", string password = "fuld123")
        {
            return new AuthenticationApi().Authenticate(new AuthenticationParams(company, username, password));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("FLEET_API_ROOT", _previousRoot);
            Host.Dispose();
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    [CollectionDefinition("FleetServer")]
    public class FleetServerCollection : ICollectionFixture<FleetServerFixture>
    {
    }
}
