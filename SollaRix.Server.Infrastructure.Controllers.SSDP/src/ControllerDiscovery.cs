/*
 * Finds controller devices on the local network and keeps the latest results. SearchAsync opens
 * one SSDP locator for each IPv4 address of every active Ethernet or Wi-Fi adapter and searches on
 * all of them at once. Each root device found must pass a manufacturer check on its description. A
 * device that passes is queried again at its /api/ssdp endpoint, HTTPS first and then HTTP, and
 * the XML it returns becomes a DiscoveredTester. A completed search replaces the cache that
 * GetDevices reads, while PingHostAsync and DecoupleAsync act directly on a given host.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Xml.Serialization;
using NorraVio.Device.Messages.Controllers;
using SollaRix.Server.Domain.Common.Contract.Controllers;
using SollaRix.Server.Domain.Controller.Discovery;
using SollaRix.Server.Domain.Controller.Settings;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Json;
using Microsoft.Extensions.Logging;
using Rssdp;
using Rssdp.Infrastructure;

namespace SollaRix.Server.Infrastructure.Controllers.SSDP;

public class ControllerDiscovery(
    ILogger<ControllerDiscovery> logger,
    ControllerConnectionSettings settings,
    IHttpClientFactory clientFactory)
    : IControllerDiscovery, IDisposable
{
    /// <summary>
    /// Named-client key given to IHttpClientFactory for both discovery requests (device description
    /// and /api/ssdp); DecoupleAsync uses the default client instead.
    /// </summary>
    public const string UnsaveDiscoveryControllerHttpClientName = "ControllerHttpClientName";

    /// <summary>
    /// A device description's manufacturer must equal this, ignoring case, before the device is
    /// queried any further.
    /// </summary>
    private const string Manufacturer = "ValroLin GmbH";

    /// <summary>
    /// Keyed by UdnId and filled again by each completed SearchAsync; the concurrent dictionary
    /// lets GetDevices read while a search writes.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, DiscoveredTester> _devices = new();
    private readonly ILogger<ControllerDiscovery> _logger = logger;

    /// <summary>
    /// Returns a snapshot copy, so later searches do not change a list a caller already holds.
    /// </summary>
    public IReadOnlyCollection<DiscoveredTester> GetDevices() => [.. _devices.Values];

    public async Task<bool> PingHostAsync(string hostNameOrAddress)
    {
        try
        {
            using var ping = new Ping();
            // The 2000 ms timeout bounds the wait; a timeout comes back as a non-success status,
            // so the result is false.
            var reply = await ping.SendPingAsync(hostNameOrAddress, 2000).ConfigureAwait(false);
            return reply.Status == IPStatus.Success;
        }
        catch (Exception e)
        {
            // Any exception, such as an unresolvable host name, is logged at debug level and
            // counts as unreachable instead of propagating.
            _logger.LogDebug(e, "Ping to {Host} failed", hostNameOrAddress);
            return false;
        }
    }

    /// <summary>
    /// Any exception over HTTPS, including a non-success status, triggers a second attempt over
    /// HTTP. If HTTP also fails, both exceptions are thrown together in an AggregateException,
    /// HTTPS first.
    /// </summary>
    public async Task<DiscoveredTester?> CheckByNetworkAddressAsync(string[] networkAddresses)
    {
        try
        {
            return await CheckByNetworkAddressAsync(networkAddresses, settings.Https).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            try
            {
                return await CheckByNetworkAddressAsync(networkAddresses, settings.Http).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                throw new AggregateException(e, exception);
            }
        }
    }

    private async Task<DiscoveredTester> CheckByNetworkAddressAsync(string[] networkAddresses,
        ControllerConnectionProtocolAndPort portAndProtokoll)
    {
        using var client = clientFactory.CreateClient(UnsaveDiscoveryControllerHttpClientName);
        // Only the first address is queried, so the array must hold at least one entry; every
        // entry is still stored in the result.
        var response = await client.GetAsync(
                $"{portAndProtokoll.Protocol}://{networkAddresses[0]}:{portAndProtokoll.Port}/api/ssdp")
            .ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            throw new HttpRequestException($"Request ssdp data failed with status code {response.StatusCode}");
        }


        var xml = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

        var device = DeserializeSsdpXml(xml);
        return new DiscoveredTester(device.UdnId,
            device.StartGuidId,
            networkAddresses,
            device.SerialNumber.OrIfNullOrWhiteSpace(device.FriendlyName) ??
            throw new InvalidOperationException("SerialNumber not found"),
            device.PatTesterType is not null && Enum.TryParse<TesterTypeDto>(device.PatTesterType, out var value)
                ? value
                : TesterTypeDto.Uninitialized,
            device.ControllerVersion ?? throw new InvalidOperationException("ControllerVersion not found"),
            portAndProtokoll.Protocol.ToLower() == "https",
            GetServerUrl(device.LegacyConnectedServer, device.ConnectedServers));
    }

    private static SsdpDevice DeserializeSsdpXml(string xml)
    {
        var serializer = new XmlSerializer(typeof(SsdpRoot));
        using var sr = new StringReader(xml);
        var device = (SsdpRoot?)serializer.Deserialize(sr);
        return device?.Device ?? throw new InvalidOperationException("Invalid XML: device not found");
    }

    private IList<string> GetValidIpAddresses()
    {
        var results = new List<string>();
        // Only Ethernet and Wi-Fi adapters that are up are kept, and any whose description
        // contains "pseudo" in any case is dropped.
        var validAdapters = NetworkInterface.GetAllNetworkInterfaces()
            .Where(nic =>
                (nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                 nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                && nic.OperationalStatus == OperationalStatus.Up && !nic.Description.ToLower().Contains("pseudo"));

        foreach (var adapter in validAdapters)
        {
            var ips = new List<string>();
            var adapterProperties = adapter.GetIPProperties();
            // Keeps IPv4 unicast addresses that are not loopback; each address gets its own SSDP
            // socket in CreateLocators.
            ips.AddRange(adapterProperties.UnicastAddresses
                .Where(address =>
                    address.Address.AddressFamily == AddressFamily.InterNetwork &&
                    !IPAddress.IsLoopback(address.Address))
                .Select(address => address.Address.ToString()));

            results.AddRange(ips);
        }

        return results;
    }

    public async Task<IList<DiscoveredTester>> SearchAsync(CancellationToken cancellationToken)
    {
        try
        {
            var devices = new List<DiscoveredTester>();

            var availableLocators = CreateLocators();

            // The lambdas run concurrently after their first await, so additions to the shared
            // list are locked.
            var tasks = availableLocators.Select(async loc =>
            {
                var (ip, locator) = loc;
                var discoveredDevices = await SearchInLocationAsync(locator, ip, cancellationToken).ConfigureAwait(false);
                foreach (var src in discoveredDevices)
                {
                    lock (devices)
                    {
                        devices.Add(src);
                    }
                }

                locator.Dispose();
            });

            // CreateLocators is lazy, so its locators are created only when WhenAll enumerates
            // these tasks.
            await Task.WhenAll(tasks).ConfigureAwait(false);

            // The cache is replaced only after every interface has finished. A device seen on two
            // interfaces appears twice in the returned list but only once in the cache, where the
            // later entry wins.
            _devices.Clear();
            foreach (var discoveredDevice in devices)
            {
                _devices[discoveredDevice.UdnId] = discoveredDevice;
            }

            return devices;
        }
        catch (Exception e)
        {
            // Any failure is logged and yields an empty list; the cache is left as it was if the
            // failure came before the clearing step.
            _logger.LogError(e, "SSDP -> Error in {Function}", nameof(SearchAsync));
            return [];
        }
    }

    private async Task<DiscoveredTester[]> SearchInLocationAsync(SsdpDeviceLocator locator, string ip,
        CancellationToken cancellationToken)
    {
        // Limits responses to root devices, so each device answers once instead of once per
        // service.
        locator.NotificationFilter = "upnp:rootdevice";
        var discovered = (await locator.SearchAsync().ConfigureAwait(false)).ToArray();
        var all = discovered.Select(i => TryConvertAsync(i, cancellationToken));
        // Descriptions are fetched concurrently. Devices that fail the check or throw come back as
        // null and are dropped here.
        var result = (await Task.WhenAll(all).ConfigureAwait(false)).Where(i => i is not null).Select(i => i!).ToArray();

        _logger.LogInformation("SSDP -> Searching on {Address} and found {Ips}", ip,
            discovered.Select(i => i.DescriptionLocation.Host).JoinByComma());

        return result;
    }

    private IEnumerable<(string, SsdpDeviceLocator)> CreateLocators()
    {
        var availableInterfaces = GetValidIpAddresses();
        foreach (var interfaceAddress in availableInterfaces)
        {
            var communicationsServer =
                new SsdpCommunicationsServer(new SocketFactory(interfaceAddress));
            var locator = new SsdpDeviceLocator(communicationsServer);
            yield return new ValueTuple<string, SsdpDeviceLocator>(interfaceAddress, locator);
        }
    }

    /// <summary>
    /// Returns null when the description cannot be fetched, the manufacturer differs or the
    /// follow-up query fails; every exception is logged at trace level only.
    /// </summary>
    private async Task<DiscoveredTester?> TryConvertAsync(DiscoveredSsdpDevice device, CancellationToken _)
    {
        _logger.LogDebug("SSDP -> Device detected Usn: {Usn}", device.Usn);
        try
        {
            var httpClient = clientFactory.CreateClient(UnsaveDiscoveryControllerHttpClientName);
            var deviceInfo = await device.GetDeviceInfo(httpClient).ConfigureAwait(false);
            if (string.Equals(deviceInfo.Manufacturer, Manufacturer, StringComparison.CurrentCultureIgnoreCase))
            {
                // The host from the description's URL base becomes the sole address handed to the
                // HTTPS-then-HTTP query.
                var addresses = new[] { deviceInfo.UrlBase.Host };
                return await CheckByNetworkAddressAsync(addresses).ConfigureAwait(false);
            }
        }
        catch (Exception e)
        {
            _logger.LogTrace(e, "SSDP -> Could not get DeviceInfo from Device. Location : {Location}",
                device.DescriptionLocation);
        }

        return null;
    }


    private static string? GetServerUrl(string? oldConnectedServers, string? connectedServers)
    {
        string? serverUrl = oldConnectedServers;

        if (connectedServers is not null)
        {
            var convertedServers = connectedServers.DeserializeWithApplicationOptions<ConnectedServersDto>();
            if (convertedServers.Servers.Any())
            {
                serverUrl = $"https://{convertedServers.Servers.First().Hostname}:5711/";
            }
        }

        // A tester pointing at localhost on either port counts as not connected. The match is
        // exact, so the URL built above ends in a slash like these.
        if (serverUrl is "https://localhost:5811/" or "https://localhost:5711/")
        {
            serverUrl = null;
        }

        return serverUrl;
    }

    public async Task DecoupleAsync(string testerHostname, int majorVersion)
    {
        // Only major version 1 is supported; every other version throws.
        switch (majorVersion)
        {
            case 1:
            {
                using var client = clientFactory.CreateClient();
                // Posts with no body over the configured HTTP protocol and port, even when the
                // device answered over HTTPS during discovery.
                var response = await client
                    .PostAsync($"{settings.Http.Protocol}://{testerHostname}:{settings.Http.Port}/api/device/disconnect",
                        null).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception($"Decouple {testerHostname} with major version {majorVersion} failed.");
                }
                break;
            }
            default:
            {
                throw new Exception($"Decouple {majorVersion} is not supported");
            }
        }
    }
    
    public void Dispose()
    {
    }
}
