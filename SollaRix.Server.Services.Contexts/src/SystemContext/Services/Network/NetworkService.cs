/*
 * Collects the IPv4 addresses of Ethernet and Wi-Fi adapters that are up and whose description
 * does not mention "pseudo". It also reports a fixed web protocol and port.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using SollaRix.Server.Contract.Contexts.SystemContext.Services;

namespace SollaRix.Server.Services.Contexts.SystemContext.Services.Network;

public class NetworkService : INetworkService
{
    public IList<string> GetValidIpAddresses()
    {
        var ipAddresses = new List<string>();

        // The description check lowercases the text first, so "Pseudo-Interface" is skipped as
        // well.
        foreach (var nic in NetworkInterface.GetAllNetworkInterfaces().Where(nic =>
                     (nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                      nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211) &&
                     nic.OperationalStatus == OperationalStatus.Up &&
                     !nic.Description.ToLower().Contains("pseudo")))
        {
            var networkIpAddresses = new List<string>();

            var ipProperties = nic.GetIPProperties();
            // Addresses keep the adapter enumeration order and duplicates are not removed. With no
            // matching adapter, the result is an empty list.
            networkIpAddresses.AddRange(
                ipProperties.UnicastAddresses.Where(address =>
                        address.Address.AddressFamily == AddressFamily.InterNetwork && // Exclude IPv6
                        !IPAddress.IsLoopback(address.Address)) // Exclude loopback
                    .Select(address => address.Address.ToString()));
            ipAddresses.AddRange(networkIpAddresses);
        }

        return ipAddresses;
    }

    public string GetWebProtocol() => "http";

    /// <summary>
    /// This is a literal constant, not taken from settings.
    /// </summary>
    public int GetWebPort() => 4711;
}
