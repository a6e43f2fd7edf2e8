/*
 * Reports the machine's host name and its IPv4 addresses, logging both once when constructed. Both
 * properties query the system on every access and keep no cache, so repeated reads can reflect
 * interface changes. Address gathering keeps only Ethernet interfaces that are up and whose
 * description lacks "pseudo" in any letter case, and takes their non-loopback IPv4 unicast
 * addresses.
 */
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using NorraVio.Core.Extensions;
using Microsoft.Extensions.Logging;
using System.Diagnostics.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorraVio.Core.Extensions
{
    [ExcludeFromCodeCoverage]
    public class NameAddress : INameAddress
    {
        public NameAddress(ILogger<NameAddress> logger)
        {
            logger.LogInformation("Device IP(s): {IpAddresses} and hostname: {Name}", AllIpAddresses.Select(i => i.ToString()).JoinByComma(), Name);
        }

        public string Name => Dns.GetHostName();

        public IList<IPAddress> AllIpAddresses => GetLocalIpAddresses();

        /// <summary>
        /// Returns the first non-loopback IPv4 address of the first up interface of the given type,
        /// and throws ArgumentException naming type when there is none.
        /// </summary>
        private static IPAddress GetLocalIPv4(NetworkInterfaceType type)
        {
            foreach (var item in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (item.NetworkInterfaceType == type && item.OperationalStatus == OperationalStatus.Up)
                {
                    foreach (var ip in item.GetIPProperties().UnicastAddresses)
                    {
                        if (ip.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(ip.Address))
                        {
                            if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                return ip.Address;
                            }
                        }
                    }
                }
            }
            throw new ArgumentException("No valid IP-BestFittingIpAddress found.", nameof(type));
        }

        private static IList<IPAddress> GetLocalIpAddresses()
        {
            var allAddresses = new List<IPAddress>();
            foreach (var item in NetworkInterface.GetAllNetworkInterfaces())
            {
                var iPProperties = item.GetIPProperties();
                if (item.NetworkInterfaceType == NetworkInterfaceType.Ethernet &&
                    item.OperationalStatus == OperationalStatus.Up &&
                    !item.Description.ToLower().Contains("pseudo"))
                {
                    // An interface with several IPv4 addresses contributes all of them, in the
                    // order the system lists them.
                    allAddresses.AddRange(iPProperties.UnicastAddresses.Where(address => address.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(address.Address)).Select(address => address.Address));
                }
            }

            // An empty list, not an exception, is returned when nothing matches.
            return allAddresses;
        }
    }
}
