/*
 * Turns a stream of USB bind and unbind events into board and temperature-controller connect and
 * remove messages for a ControllerActor. The constructor shares one published event stream among
 * three subscriptions: one logs every event, one runs removals strictly one after another, and one
 * starts each add without awaiting it. An add waits for the device's FTDI nodes, filters them by
 * model and serial prefix, and tells the controller about each resulting tag. Adds and removes
 * coordinate through a per-DEVPATH map of cancellation sources, so a newer bind or an unbind for
 * the same path cancels an add still in progress.
 */
using System.Collections.Concurrent;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using NorraVio.Board.Messages;
using NorraVio.Core.Extensions;
using NorraVio.Device.Messages;
using NorraVio.Hardware;
using NorraVio.Hardware.Extensions;
using NorraVio.Hardware.HardwareCommunications;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace NorraVio.Device;

public class ConnectionDetection : IHostedService, IAsyncDisposable
{
    /// <summary>
    /// Holds the three event subscriptions and the monitor itself, so StopAsync can tear all of
    /// them down with one Dispose call.
    /// </summary>
    private readonly CompositeDisposable _disposable = new();

    // Debounce state for add/remove cancellation
    private readonly Dictionary<string, CancellationTokenSource> _pendingAdds = new();
    /// <summary>
    /// Guards every read and write of _pendingAdds, because adds run concurrently on unawaited
    /// tasks while removals run on the Concat chain.
    /// </summary>
    private readonly object _pendingLock = new();
    private readonly ControllerActor _controller;
    private readonly ILogger<ConnectionDetection> _logger;
    private readonly IUsbNodesProvider _nodesProvider;
    private readonly IUsbMonitor _usbMonitor;

    public ConnectionDetection(ILogger<ConnectionDetection> logger,
        IUsbNodesProvider nodesProvider, IUsbMonitor usbMonitor, ControllerActor controller)
    {
        _logger = new ScopedLogger<ConnectionDetection>(logger, new Dictionary<string, object>
        {
            {"Scope", "USB Detection"}
        });
        _nodesProvider = nodesProvider;
        _usbMonitor = usbMonitor;
        _controller = controller;

        // Publish yields a connectable stream, so the three subscriptions below share one
        // subscription to the monitor and no events flow until Connect is called.
        var usbDetectionObservable = _usbMonitor.Publish();

        _disposable.Add(usbDetectionObservable.Subscribe(item =>
        {
            if (item.ACTION == "bind") _logger.LogInformation("New usb device found");
            if (item.ACTION == "unbind") _logger.LogInformation("Removed usb device");
            _logger.LogTrace("Received {DetectionName},  Detection:{@Detection}", item.ToString(), item);
        }));

        // Unbind events with a non-empty DEVNUM become deferred removal tasks; Concat subscribes
        // to each only after the previous one completes, so removals run one at a time in arrival
        // order.
        _disposable.Add(usbDetectionObservable
            .Where(item => item.ACTION == "unbind" && item.DEVNUM != string.Empty)
            .Select(item => Observable.FromAsync(async () =>
            {
                await RemoveDeviceAsync(item).ConfigureAwait(false);
            }))
            .Concat()
            .Subscribe());

        // Bind events are not serialized: each AddDeviceAsync is started through DoNotWait and not
        // awaited, so several adds can be in flight at once, which is why the pending map needs a
        // lock.
        _disposable.Add(usbDetectionObservable
            .Where(item => item.ACTION == "bind")
            .Do(item =>
            {
                AddDeviceAsync(item).DoNotWait(_logger, "Add device");
            })
            .Subscribe());

        // Connecting only after all three subscriptions are attached means none of them misses the
        // first events.
        usbDetectionObservable.Connect();
        // The monitor is disposed along with the subscriptions when StopAsync runs.
        _disposable.Add(usbMonitor);
    }

    public async ValueTask DisposeAsync()
    {
        await StopAsync(CancellationToken.None).ConfigureAwait(false);
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // On Windows the monitor is not started, so this service handles no USB events there.
        if (OperatingSystem.IsWindows())
        {
            _logger.LogWarning("{Service} does not support windows", nameof(ConnectionDetection));
            return Task.CompletedTask;
        }

        return _usbMonitor.StartAsync(cancellationToken);
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        await _usbMonitor.StopAsync(cancellationToken).ConfigureAwait(false);
        // Runs after the monitor has stopped and disposes the subscriptions and the monitor
        // together.
        _disposable.Dispose();
    }

    /// <summary>
    /// Completes at once without touching any state.
    /// </summary>
    public Task ResetAllAsync()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Registers a fresh cancellation source for the event's DEVPATH and waits for that device's
    /// FTDI nodes. It then tells the controller about each board tag and each
    /// temperature-controller tag built from them; for any given model at most one of the two lists
    /// is non-empty.
    /// </summary>
    private async Task AddDeviceAsync(UsbDetectionData message)
    {
        var cts = new CancellationTokenSource();
        lock (_pendingLock)
        {
            var key = message.DEVPATH;
            // A second bind for the same DEVPATH supersedes an add that is still waiting: the
            // older source is cancelled and disposed, and the new one takes its place.
            if (_pendingAdds.TryGetValue(key, out var existing))
            {
                existing.Cancel();
                existing.Dispose();
            }

            _pendingAdds[key] = cts;
        }

        try
        {
            _logger.LogInformation(
                "Processing ID_SERIAL {Serial}, DeviceNumber {DeviceNumber}",
                message.ID_SERIAL,
                message.DEVNUM);

            // Wait for the FTDI nodes tied to this USB device to appear.
            var nodes = await _nodesProvider.WaitForFtdiNodesAsync(
                message,
                TimeSpan.FromSeconds(20),
                TimeSpan.FromMilliseconds(100),
                TimeSpan.FromMilliseconds(2000),
                cts.Token).ConfigureAwait(false);

            // If no nodes found (e.g., device was removed or FTDI subsystem didn't surface in time), skip.
            if (nodes.Count == 0)
            {
                _logger.LogWarning(
                    "Could not find devices in FTDI. Model: {Model}", 
                    message.ID_MODEL);
                return;
            }

            // Board tags are sent one by one, each awaited before the next, and
            // temperature-controller tags are sent only after all of them.
            var boardUsbDevices = DetectBoardConnections(message, nodes);
            foreach (var boardUsbDevice in boardUsbDevices)
            {
                await AddOrRestartBoardConnectionAsync(boardUsbDevice).ConfigureAwait(false);
            }

            var temperatureControllerUsbDevices = DetectTemperatureControllerConnections(message, nodes);
            foreach (var temperatureControllerTag in temperatureControllerUsbDevices)
            {
                await AddOrRestartTemperatureControllerConnectionAsync(temperatureControllerTag).ConfigureAwait(false);
            }
        }
        catch (OperationCanceledException)
        {
            // The token is cancelled by RemoveDeviceAsync or by a newer bind for the same DEVPATH;
            // an OperationCanceledException raised by the wait or by the controller calls is
            // logged here as an early unplug rather than as an error.
            _logger.LogWarning("Device was unplugged before it could be added. ID_SERIAL: {Serial}",
                message.ID_SERIAL);
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Error in adding device");
        }
        finally
        {
            lock (_pendingLock)
            {
                var key = message.DEVPATH;
                // Only an entry still owned by this call is removed and disposed. Example: bind 1
                // stores cts1, then bind 2 cancels cts1 and stores cts2; when bind 1 reaches here
                // it finds cts2 and leaves it for bind 2.
                if (_pendingAdds.TryGetValue(key, out var existing) && existing == cts)
                {
                    _pendingAdds.Remove(key);
                    existing.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Builds one ChannelTag per node whose serial number begins with the event's short serial, in
    /// reverse of the provider's order. Models starting with TC1 yield no tags here, because the
    /// temperature-controller path handles them.
    /// </summary>
    private IList<ChannelTag> DetectBoardConnections(UsbDetectionData message, IList<UsbNode> nodes)
    {
        var serialNumbers = nodes
            .Where(item => item.SerialNumber.StartsWith(message.ID_SERIAL_SHORT))
            .Reverse();

        if (message.ID_MODEL.StartsWith("TC1"))
        {
            return Enumerable.Empty<ChannelTag>().ToList();
        }
        
        // Exclude LEDs
        if (message.ID_MODEL.StartsWith("PCH1"))
        {
            // For PCH1 models only serials ending in A or D are kept; of nodes ending A, B and D,
            // the first and last survive.
            serialNumbers = serialNumbers.Where(item => item.SerialNumber.EndsWith("A") || item.SerialNumber.EndsWith("D"));
        }
        else
        {
            // Only use serial numbers starting with 3(08F0, 11B0), A(11C0) and ignore serial numbers starting with 5(1200) 
            // Which are LEDs
            serialNumbers = serialNumbers
                .Where(item => !item.SerialNumber.StartsWith("5") || item.SerialNumber.EndsWith("D"));
        }

        // Each tag pairs the event's DEVPATH, bus and device numbers with the node's LocationId
        // and Description. For models other than PCH1 the filter above drops serials starting with
        // 5 unless they end in D, so 5…A is dropped while 5…D and 3…A are kept.
        IEnumerable<ChannelTag> boardUsbDevices = serialNumbers.Select(usbNode => new ChannelTag(message.DEVPATH,
            message.BUSNUM,
            message.DEVNUM,
            usbNode.LocationId,
            usbNode.Description,
            message.ID_SERIAL_SHORT));

        return boardUsbDevices.ToList();
    }

    /// <summary>
    /// Returns tags only for models whose ID_MODEL starts with TC1, one per node whose serial
    /// begins with the short serial, in the provider's order.
    /// </summary>
    private IList<TemperatureControllerTag> DetectTemperatureControllerConnections(UsbDetectionData usbDetectionData,
        IList<UsbNode> nodes)
    {
        if (!usbDetectionData.ID_MODEL.StartsWith("TC1"))
            return new List<TemperatureControllerTag>();

        nodes = nodes
            .Where(item => item.SerialNumber.StartsWith(usbDetectionData.ID_SERIAL_SHORT))
            .ToList();

        IEnumerable<TemperatureControllerTag> boardUsbDevices = nodes.Select(usbNode =>
            new TemperatureControllerTag(usbDetectionData.DEVPATH,
                usbDetectionData.BUSNUM,
                usbDetectionData.DEVNUM,
                usbNode.LocationId,
                usbNode.Description,
                usbDetectionData.ID_SERIAL_SHORT));

        return boardUsbDevices.ToList();
    }

    /// <summary>
    /// Only tells the controller that a connection was detected; whether that connection is added
    /// or restarted is left to the controller.
    /// </summary>
    private async Task AddOrRestartBoardConnectionAsync(ChannelTag id)
    {
        await _controller.TellAsync(
                new BoardConnectionDetectedMessage(id))
            .ConfigureAwait(false);
    }

    private async Task AddOrRestartTemperatureControllerConnectionAsync(TemperatureControllerTag tag)
    {
        await _controller.TellAsync(new TemperatureControllerConnectionDetectedMessage(tag)).ConfigureAwait(false);
    }

    /// <summary>
    /// Cancels and drops any add still pending for this path, then sends both removal messages,
    /// board and temperature controller, keyed only by DEVPATH and without checking the model.
    /// Because the entry is taken out here, the cancelled add's finally block finds nothing of its
    /// own and does not dispose the source a second time.
    /// </summary>
    private async Task RemoveDeviceAsync(UsbDetectionData message)
    {
        lock (_pendingLock)
        {
            if (_pendingAdds.TryGetValue(message.DEVPATH, out var existing))
            {
                existing.Cancel();
                existing.Dispose();
                _pendingAdds.Remove(message.DEVPATH);
            }
        }

        await _controller.TellAsync(new BoardConnectionRemovedMessage()
        {
            DevPath = message.DEVPATH
        }).ConfigureAwait(false);

        await _controller.TellAsync(new TemperatureControllerConnectionRemovedMessage(message.DEVPATH))
            .ConfigureAwait(false);
    }
}

/// <summary>
/// Holds one USB event as string properties, each defaulting to empty so that unset values read as
/// empty rather than null. ToString gives just the path and action for short log lines.
/// </summary>
public class UsbDetectionData
{
    public string ACTION { get; set; } = string.Empty;
    public string BUSNUM { get; set; } = string.Empty;
    public string DEVNAME { get; set; } = string.Empty;
    public string DEVNUM { get; set; } = string.Empty;
    public string DEVPATH { get; set; } = string.Empty;
    public string DEVTYPE { get; set; } = string.Empty;
    public string DRIVER { get; set; } = string.Empty;
    public string ID_BUS { get; set; } = string.Empty;
    public string ID_MM_DEVICE_MANUAL_SCAN_ONLY { get; set; } = string.Empty;
    public string ID_MODEL { get; set; } = string.Empty;
    public string ID_MODEL_ENC { get; set; } = string.Empty;
    public string ID_MODEL_FROM_DATABASE { get; set; } = string.Empty;
    public string ID_MODEL_ID { get; set; } = string.Empty;
    public string ID_REVISION { get; set; } = string.Empty;
    public string ID_SERIAL { get; set; } = string.Empty;
    public string ID_SERIAL_SHORT { get; set; } = string.Empty;
    public string ID_USB_INTERFACES { get; set; } = string.Empty;
    public string ID_VENDOR { get; set; } = string.Empty;
    public string ID_VENDOR_ENC { get; set; } = string.Empty;
    public string ID_VENDOR_FROM_DATABASE { get; set; } = string.Empty;
    public string ID_VENDOR_ID { get; set; } = string.Empty;
    public string MAJOR { get; set; } = string.Empty;
    public string MINOR { get; set; } = string.Empty;
    public string PRODUCT { get; set; } = string.Empty;
    public string SEQNUM { get; set; } = string.Empty;
    public string SUBSYSTEM { get; set; } = string.Empty;
    public string TYPE { get; set; } = string.Empty;
    public string USEC_INITIALIZED { get; set; } = string.Empty;

    public override string ToString()
    {
        return $"Detection -> Path: {DEVPATH} Action: {ACTION}";
    }
}
