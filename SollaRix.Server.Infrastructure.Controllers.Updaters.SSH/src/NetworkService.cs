/*
 * Reports the local device's reachable IPv4 addresses by scanning its network adapters, along with
 * a fixed web protocol and port. The methods share no state, so they can be called in any order.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace SollaRix.Server.Infrastructure.Controllers.Updaters.SSH
{
    /// <summary>
    /// Provides network address information for the current device.
    /// </summary>
    public class NetworkService : INetworkService
    {
        /// <inheritdoc />
        public IList<string> GetValidIpAddresses()
        {
            var addresses = new List<string>();

            // Only adapters that are up and are Ethernet or Wi-Fi qualify. Lowercasing the
            // description makes the "pseudo" exclusion case-insensitive, so an adapter described
            // as "Pseudo-Interface" is skipped.
            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic =>
                    (nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                     nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211) &&
                    nic.OperationalStatus == OperationalStatus.Up &&
                    !nic.Description.ToLower().Contains("pseudo")))
            {
                var tempAddresses = new List<string>();
                var ipProps = nic.GetIPProperties();
                // Keeps IPv4 unicast addresses that are not loopback. An adapter without any adds
                // nothing, so the returned list can be empty.
                tempAddresses.AddRange(ipProps.UnicastAddresses
                    .Where(address => 
                        address.Address.AddressFamily == AddressFamily.InterNetwork &&
                        !IPAddress.IsLoopback(address.Address))
                    .Select(address => address.Address.ToString()));

                addresses.AddRange(tempAddresses);
            }
            return addresses;
        }

        public string GetWebProtocol()
        {
            return "http";
        }

        public int GetWebPort()
        {
            return 4711;
        }
    }
}
