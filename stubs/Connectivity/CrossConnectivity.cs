// Stands in for Xam.Plugin.Connectivity: reports whether this machine has a network interface up.
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Connectivity.Plugin
{
    /// <summary>
    /// Network state as the app reads it.
    /// </summary>
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }

    /// <summary>
    /// Gives the app its connectivity.
    /// </summary>
    public static class CrossConnectivity
    {
        public static ConnectivityImplementation Current { get; } = new ConnectivityImplementation();
    }

    /// <summary>
    /// Connected when any interface is up. Loopback counts too (unless down), so that the app
    /// reaches a stand-in server on 127.0.0.1 on a machine with no other network.
    /// </summary>
    public class ConnectivityImplementation : IConnectivity
    {
        /// <summary>
        /// Only tests set this: false simulates "no network", true forces a network, null (the
        /// default) asks the machine.
        /// </summary>
        public bool? Override { get; set; }

        public bool IsConnected => Override ?? MachineIsConnected();

        private static bool MachineIsConnected()
        {
            try
            {
                return NetworkInterface.GetAllNetworkInterfaces().Any(n =>
                    n.OperationalStatus == OperationalStatus.Up
                    || (n.NetworkInterfaceType == NetworkInterfaceType.Loopback && n.OperationalStatus != OperationalStatus.Down));
            }
            catch (NetworkInformationException)
            {
                return false;
            }
        }
    }
}
