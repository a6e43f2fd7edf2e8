// Stand-in for the Rssdp package: publishes root devices over SSDP (answers searches, sends
// alive/byebye notifications).

using System.Globalization;
using Rssdp.Infrastructure;

namespace Rssdp;

/// <summary>
/// How strictly incoming searches must follow the SSDP rules to be answered.
/// </summary>
public enum SsdpStandardsMode
{
    /// <summary>
    /// Searches need MAN "ssdp:discover" and an MX header.
    /// </summary>
    Strict,

    /// <summary>
    /// Searches without MX are answered too.
    /// </summary>
    Relaxed
}

/// <summary>
/// Publishes root devices on the SSDP multicast group of all local addresses: answers searches for
/// them and announces them (ssdp:alive when added and every NotificationBroadcastInterval,
/// ssdp:byebye when removed or on dispose).
/// </summary>
public class SsdpDevicePublisher : IDisposable
{
    private readonly SsdpCommunicationsServer _communicationsServer;
    private readonly List<SsdpRootDevice> _devices = new();
    private Timer? _broadcastTimer;
    private TimeSpan _notificationBroadcastInterval = TimeSpan.Zero;

    public SsdpDevicePublisher()
    {
        _communicationsServer = new SsdpCommunicationsServer(new SocketFactory("0.0.0.0"));
        _communicationsServer.RequestReceived += OnRequestReceived;
        _communicationsServer.BeginListeningForBroadcasts();
    }

    public SsdpStandardsMode StandardsMode { get; set; } = SsdpStandardsMode.Strict;

    /// <summary>
    /// Interval of the repeated alive notifications; zero sends them only when a device is added.
    /// </summary>
    public TimeSpan NotificationBroadcastInterval
    {
        get => _notificationBroadcastInterval;
        set
        {
            _notificationBroadcastInterval = value;
            _broadcastTimer?.Dispose();
            _broadcastTimer = value > TimeSpan.Zero
                ? new Timer(_ => _ = NotifyAllAsync("ssdp:alive", Devices()), null, value, value)
                : null;
        }
    }

    public bool IsDisposed { get; private set; }

    public void AddDevice(SsdpRootDevice device)
    {
        ArgumentNullException.ThrowIfNull(device);
        ObjectDisposedException.ThrowIf(IsDisposed, this);
        lock (_devices)
        {
            if (_devices.Contains(device)) return;
            _devices.Add(device);
        }

        _ = NotifyAllAsync("ssdp:alive", new[] { device });
    }

    public void RemoveDevice(SsdpRootDevice device)
    {
        ArgumentNullException.ThrowIfNull(device);
        bool removed;
        lock (_devices) removed = _devices.Remove(device);
        if (removed && !IsDisposed) _ = NotifyAllAsync("ssdp:byebye", new[] { device });
    }

    private SsdpRootDevice[] Devices()
    {
        lock (_devices) return _devices.ToArray();
    }

    /// <summary>
    /// The notification types a root device answers to, with the USN sent for each.
    /// </summary>
    private static IEnumerable<(string Type, string Usn)> Targets(SsdpRootDevice device) => new[]
    {
        ("upnp:rootdevice", $"{device.Udn}::upnp:rootdevice"),
        (device.Udn, device.Udn),
        (device.FullDeviceType, $"{device.Udn}::{device.FullDeviceType}")
    };

    private async Task NotifyAllAsync(string subType, IEnumerable<SsdpRootDevice> devices)
    {
        foreach (var device in devices)
        foreach (var (type, usn) in Targets(device))
        {
            var headers = new List<(string, string)>
            {
                ("HOST", $"{SsdpMessages.MulticastAddress}:{SsdpMessages.Port}"),
                ("DATE", DateTime.UtcNow.ToString("r", CultureInfo.InvariantCulture)),
                ("NT", type),
                ("NTS", subType),
                ("SERVER", SsdpMessages.Server),
                ("USN", usn)
            };
            if (subType == "ssdp:alive")
            {
                headers.Add(("CACHE-CONTROL", $"max-age = {(int)device.CacheLifetime.TotalSeconds}"));
                headers.Add(("LOCATION", device.Location?.ToString() ?? string.Empty));
            }

            try
            {
                await _communicationsServer.SendMulticastMessageAsync(
                    SsdpMessages.Build("NOTIFY * HTTP/1.1", headers.ToArray())).ConfigureAwait(false);
            }
            catch (Exception e) when (e is System.Net.Sockets.SocketException or ObjectDisposedException or OperationCanceledException)
            {
                // A network that is down or a publisher being disposed loses the announcement only.
            }
        }
    }

    private void OnRequestReceived(SsdpMessage request)
    {
        if (!request.Method.Equals("M-SEARCH", StringComparison.OrdinalIgnoreCase)) return;
        if (!request.Header("MAN").Trim('"').Equals("ssdp:discover", StringComparison.OrdinalIgnoreCase)) return;

        var hasMx = int.TryParse(request.Header("MX"), out var mx);
        if (!hasMx && StandardsMode == SsdpStandardsMode.Strict) return;

        var searchTarget = request.Header("ST");
        var answers = Devices()
            .SelectMany(device => Targets(device).Select(target => (device, target.Type, target.Usn)))
            .Where(a => searchTarget.Equals("ssdp:all", StringComparison.OrdinalIgnoreCase) ||
                        searchTarget.Equals(a.Type, StringComparison.OrdinalIgnoreCase))
            .ToList();
        if (answers.Count == 0) return;

        // Answers are spread over the MX seconds the searcher waits (at most 5, as SSDP says).
        var delay = TimeSpan.FromMilliseconds(Random.Shared.Next(0, Math.Clamp(hasMx ? mx : 1, 0, 5) * 1000 + 1));
        _ = Task.Run(async () =>
        {
            await Task.Delay(delay).ConfigureAwait(false);
            foreach (var (device, type, usn) in answers)
            {
                var response = SsdpMessages.Build("HTTP/1.1 200 OK",
                    ("EXT", string.Empty),
                    ("DATE", DateTime.UtcNow.ToString("r", CultureInfo.InvariantCulture)),
                    ("CACHE-CONTROL", $"max-age = {(int)device.CacheLifetime.TotalSeconds}"),
                    ("ST", type),
                    ("SERVER", SsdpMessages.Server),
                    ("USN", usn),
                    ("LOCATION", device.Location?.ToString() ?? string.Empty));
                try
                {
                    await _communicationsServer.SendMessageAsync(response, request.From).ConfigureAwait(false);
                }
                catch (Exception e) when (e is System.Net.Sockets.SocketException or ObjectDisposedException or OperationCanceledException)
                {
                    return;
                }
            }
        });
    }

    /// <summary>
    /// Says byebye for every device still published, then closes the sockets.
    /// </summary>
    public void Dispose()
    {
        if (IsDisposed) return;
        _broadcastTimer?.Dispose();
        var devices = Devices();
        lock (_devices) _devices.Clear();
        try
        {
            NotifyAllAsync("ssdp:byebye", devices).Wait(TimeSpan.FromSeconds(2));
        }
        finally
        {
            IsDisposed = true;
            _communicationsServer.Dispose();
        }
    }
}
