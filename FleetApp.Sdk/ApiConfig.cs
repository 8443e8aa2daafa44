/*
 * Root reads FLEET_API_ROOT from the environment on every access and falls back to FleetApiNew
 * when the variable is unset.
 */
namespace FleetApp.Sdk
{
    public sealed class ApiConfig
    {
        private static string FleetApi { get; } = "https://api.fleet-tracking.example/beta/v1";
        private static string FleetApiNew { get; } = "https://data.fleet-tracking.example/Fleet/";

        public static string Root => System.Environment.GetEnvironmentVariable("FLEET_API_ROOT") ?? FleetApiNew;
    }
}
