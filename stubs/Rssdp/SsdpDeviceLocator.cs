// Stand-in for the Rssdp package: searches for devices over SSDP.

using System.Collections.Concurrent;
using Rssdp.Infrastructure;

namespace Rssdp;

/// <summary>
/// A device that answered a search.
/// </summary>
public class DiscoveredSsdpDevice
{
    public string Usn { get; set; } = string.Empty;

    /// <summary>
    /// Where its description document is served (LOCATION).
    /// </summary>
    public Uri DescriptionLocation { get; set; } = new("http://localhost/");

    public TimeSpan CacheLifetime { get; set; }

    /// <summary>
    /// Fetches and reads the device's description document.
    /// </summary>
    public async Task<SsdpRootDevice> GetDeviceInfo(HttpClient downloadHttpClient)
    {
        var xml = await downloadHttpClient.GetStringAsync(DescriptionLocation).ConfigureAwait(false);
        return SsdpRootDevice.FromDescriptionDocument(xml, DescriptionLocation);
    }
}

/// <summary>
/// Searches the SSDP multicast group through one communications server (one local address) and
/// collects the answers.
/// </summary>
public class SsdpDeviceLocator : IDisposable
{
    private static readonly TimeSpan SearchWaitTime = TimeSpan.FromSeconds(3);
    private const int MaximumWaitSeconds = 2;

    private readonly SsdpCommunicationsServer _communicationsServer;
    private ConcurrentDictionary<string, DiscoveredSsdpDevice>? _results;

    public SsdpDeviceLocator(SsdpCommunicationsServer communicationsServer)
    {
        _communicationsServer = communicationsServer ?? throw new ArgumentNullException(nameof(communicationsServer));
        _communicationsServer.ResponseReceived += OnResponseReceived;
    }

    /// <summary>
    /// Search target, e.g. "upnp:rootdevice"; only answers for it are kept. Null searches for all.
    /// </summary>
    public string? NotificationFilter { get; set; }

    /// <summary>
    /// Sends a search and returns, after the search wait time, the devices that answered (each USN
    /// once).
    /// </summary>
    public async Task<IEnumerable<DiscoveredSsdpDevice>> SearchAsync()
    {
        var results = new ConcurrentDictionary<string, DiscoveredSsdpDevice>();
        _results = results;
        var target = string.IsNullOrEmpty(NotificationFilter) ? "ssdp:all" : NotificationFilter;
        var request = SsdpMessages.Build("M-SEARCH * HTTP/1.1",
            ("HOST", $"{SsdpMessages.MulticastAddress}:{SsdpMessages.Port}"),
            ("MAN", "\"ssdp:discover\""),
            ("MX", MaximumWaitSeconds.ToString()),
            ("ST", target));

        // UDP may lose a datagram: the search goes out twice, answers are merged by USN.
        await _communicationsServer.SendMulticastMessageAsync(request).ConfigureAwait(false);
        await Task.Delay(100).ConfigureAwait(false);
        await _communicationsServer.SendMulticastMessageAsync(request).ConfigureAwait(false);
        await Task.Delay(SearchWaitTime).ConfigureAwait(false);

        _results = null;
        return results.Values.ToList();
    }

    private void OnResponseReceived(SsdpMessage response)
    {
        var results = _results;
        if (results is null || !response.StartLine.Contains(" 200", StringComparison.Ordinal)) return;

        var type = response.Header("ST");
        var usn = response.Header("USN");
        if (usn.Length == 0 || !Uri.TryCreate(response.Header("LOCATION"), UriKind.Absolute, out var location)) return;
        if (!string.IsNullOrEmpty(NotificationFilter) && !NotificationFilter.Equals(type, StringComparison.OrdinalIgnoreCase))
            return;

        results[usn] = new DiscoveredSsdpDevice
        {
            Usn = usn,
            DescriptionLocation = location,
            CacheLifetime = MaxAge(response.Header("CACHE-CONTROL"))
        };
    }

    /// <summary>
    /// Reads "max-age = 1800" (spaces optional).
    /// </summary>
    private static TimeSpan MaxAge(string cacheControl)
    {
        var index = cacheControl.IndexOf("max-age", StringComparison.OrdinalIgnoreCase);
        if (index < 0) return TimeSpan.Zero;
        var value = cacheControl[(index + "max-age".Length)..].TrimStart(' ', '=').Split(',')[0].Trim();
        return int.TryParse(value, out var seconds) ? TimeSpan.FromSeconds(seconds) : TimeSpan.Zero;
    }

    /// <summary>
    /// Closes the communications server the locator was given.
    /// </summary>
    public void Dispose()
    {
        _communicationsServer.ResponseReceived -= OnResponseReceived;
        _communicationsServer.Dispose();
    }
}
