/*
 * Reports USB device arrivals and removals to Rx subscribers by combining a one-time scan of
 * existing device nodes with a live stream of udevadm monitor output. StartAsync first walks
 * /dev/bus/usb recursively and runs udevadm info on each file. Devices whose vendor matches are
 * published as bind events. It then starts udevadm monitor --property through a channel executor
 * and reads that output on a long-running task. Both paths fill a UsbDetectionData by reflection,
 * copying only KEY=VALUE pairs whose key equals one of its property names.
 */
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Text.RegularExpressions;
using NorraVio.Hardware.Extensions;
using NorraVio.HardwareMonitor.Bash;
using NorraVio.Infrastructure.Tools;
using Microsoft.Extensions.Logging;

namespace NorraVio.Device.Monitors;

public class UsbMonitor : IUsbMonitor, IDisposable, IObservable<UsbDetectionData>
{
    /// <summary>
    /// Property names of UsbDetectionData, read once in the constructor; a parsed key is stored
    /// only if it appears in this list.
    /// </summary>
    private readonly IList<string> _detectedNames;
    private readonly Type _detectionDataType = typeof(UsbDetectionData);
    private readonly Func<IBashExecute> _executorFactory;
    private readonly Func<IBashToChannelExecute> _bashToChannelFactory;
    private readonly ILogger<UsbMonitor> _logger;

    private readonly Subject<UsbDetectionData> _deviceDetectedSubject = new();
    private readonly IDisposable _timerDisposable = Disposable.Empty;
    /// <summary>
    /// Set in StartUsbNotification and cleared by StopAsync; ProcessOutputAsync reads from it, so
    /// it must be assigned before that task starts.
    /// </summary>
    private IBashToChannelExecute? _bashToChannel;

    private bool _isDisposed;
    /// <summary>
    /// Record being assembled from the monitor stream: created on a UDEV bind/unbind header, filled
    /// by the property lines that follow, then published and cleared on the first empty line.
    /// </summary>
    private UsbDetectionData? _lastData;

    public UsbMonitor(ILogger<UsbMonitor> logger, Func<IBashExecute> executorFactory, Func<IBashToChannelExecute> bashToChannelFactory)
    {
        _logger = logger.ForScoped("USB Detection");
        _executorFactory = executorFactory;
        _bashToChannelFactory = bashToChannelFactory;
        _detectedNames = new List<string>(typeof(UsbDetectionData).GetProperties().Select(item => item.Name));
    }

    /// <summary>
    /// The scan completes before the live monitor starts, so devices already attached at startup
    /// are reported by the scan rather than by udev events.
    /// </summary>
    public async Task StartAsync(CancellationToken cancellationToken)
    {
        var searchPath = Path.Combine("/dev", "bus", "usb");
        await ScanUsbRecursiveAsync(searchPath, cancellationToken).ConfigureAwait(false);
        StartUsbNotification();
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        try
        {
            if (_bashToChannel != null)
            {
                await _bashToChannel.DisposeAsync().ConfigureAwait(false);
                _bashToChannel = null;
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error stopping Monitor");
        }
    }

    public void Dispose()
    {
        Dispose(true);
    }

    public IDisposable Subscribe(IObserver<UsbDetectionData> observer)
    {
        return _deviceDetectedSubject.Subscribe(observer);
    }

    private void StartUsbNotification()
    {
        _bashToChannel = _bashToChannelFactory();
        // The returned task is not awaited; its output is consumed through the channel by
        // ProcessOutputAsync.
        _bashToChannel.ExecuteToChannelAsync("udevadm monitor --property");

        // LongRunning suits the read loop, which keeps running for as long as the channel reports
        // more data.
        Task.Factory.StartNew(ProcessOutputAsync, TaskCreationOptions.LongRunning);
    }

    private async Task ProcessOutputAsync()
    {
        if (_bashToChannel is null)
        {
            _logger.LogError("BashToChannel not initialised");
            return;
        }

        while (await _bashToChannel.WaitToReadAsync().ConfigureAwait(false))
        {
            // An exception on one line is logged and the loop moves on to the next line, so one
            // bad line does not stop monitoring.
            try
            {
                var line = await _bashToChannel.ReadAsync().ConfigureAwait(false);
                var data = line;
                _logger.LogDebug("USB-Detection -> {Data}", data);
                // A header such as 'UDEV [1234.5678] bind /devices/...' opens a fresh record and
                // discards any unfinished one. Headers for other actions, such as add, do not
                // match and fall through to AddDataToInstance.
                var match = UdevHeaderRegex.Match(data);
                if (match.Success)
                {
                    _lastData = new UsbDetectionData();
                }
                else
                {
                    AddDataToInstance(data);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error processing usb output");
            }
        }

        _logger.LogWarning("Bash to Channel finished");
    }


    private void AddDataToInstance(string data)
    {
        // Lines that arrive while no record is open are dropped here. This includes properties of
        // kernel events and of actions other than bind/unbind.
        if (_lastData == null) return;

        // udevadm separates events with an empty line, which marks the current record as complete.
        if (data == "")
        {
            SendDeviceDetected(_lastData);
            _lastData = null;
            return;
        }

        var dataParts = data.Split('=');
        // 'ID_VENDOR=abc' splits into two parts; lines without '=' or with more than one '=' are
        // ignored, so values containing '=' are lost.
        if (dataParts.Length != 2)
            return;

        var name = dataParts[0].Trim();
        var value = dataParts[1].Trim();

        if (DetectionDataContainsName(name)) SetDetectionDataValue(_lastData, name, value);
    }

    /// <summary>
    /// Matches only udev event headers (not KERNEL ones) for bind and unbind; the bracketed field
    /// is skipped lazily.
    /// </summary>
    private static readonly Regex UdevHeaderRegex = new(@"^(UDEV)\s+\[\s*.*?\]\s+(bind|unbind)");

    private void SendDeviceDetected(UsbDetectionData data)
    {
        // A bind is published only when the upper-cased vendor equals a fixed name. An unbind is
        // published for every device, because the vendor filter is not applied. Any other action
        // is dropped.
        switch (data.ACTION)
        {
            case "bind":
                if (data.ID_VENDOR.ToUpper() != "VALROLIN")
                    return;
                _deviceDetectedSubject.OnNext(data);
                return;
            case "unbind":
                _deviceDetectedSubject.OnNext(data);
                break;
        }
    }
    
    /// <summary>
    /// Subdirectories are scanned before the files of the current directory; an exception is logged
    /// and ends only the scan of the directory where it occurred.
    /// </summary>
    private async Task ScanUsbRecursiveAsync(string path, CancellationToken token)
    {
        try
        {
            var directories = Directory.EnumerateDirectories(path);
            foreach(var directory in directories)
            {
                if (token.IsCancellationRequested)
                    return;
                await ScanUsbRecursiveAsync(directory, token).ConfigureAwait(false);
            }

            var files = Directory.EnumerateFiles(path);
            foreach(var file in files)
            {
                if (token.IsCancellationRequested)
                    return;
                await ScanDeviceAsync(file).ConfigureAwait(false);
            }

        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error Scanning Directory {Path}", path);
        }
    }

    private async Task ScanDeviceAsync(string path)
    {
        var cmd = "udevadm info --query=property --name " + path;
        var result = await _executorFactory().ExecuteAsync(cmd).ConfigureAwait(false);
        var data = result;
        var dataNew = new UsbDetectionData();
        // Unlike the monitor path, keys and values are used untrimmed here.
        var dataLines = data.Output.Split(Environment.NewLine);
        foreach (var dataLine in dataLines)
        {
            var dataParts = dataLine.Split('=');
            if (dataParts.Length != 2)
                continue;

            var name = dataParts[0];
            var value = dataParts[1];

            if (DetectionDataContainsName(name)) SetDetectionDataValue(dataNew, name, value);
        }

        if (dataNew.ID_VENDOR.ToUpper() != "VALROLIN")
            return;
        // Setting ACTION to bind lets SendDeviceDetected publish the scanned device exactly like a
        // live bind event.
        dataNew.ACTION = "bind";
        _logger.LogInformation("Found new VALROLIN device {Device}", dataNew.ID_MODEL_ENC);
        SendDeviceDetected(dataNew);
    }

    private void Dispose(bool disposing)
    {
        if (_isDisposed)
            return;

        if (!disposing)
            return;
        

        _timerDisposable.Dispose();
        _isDisposed = true;
    }

    private bool DetectionDataContainsName(string name)
    {
        return _detectedNames.Any(item => item == name);
    }

    private void SetDetectionDataValue(UsbDetectionData data, string name, string value)
    {
        // Lookup is by exact, case-sensitive name, and the value is always assigned as a string.
        _detectionDataType.GetProperty(name)?.SetValue(data, value);
    }
}
