/*
 * Finds the FTDI nodes belonging to a detected USB device and waits until that set stops changing.
 * GetUsbNodes lists FTDI devices inside FtdiLock.WriteLock and keeps those whose description
 * starts with the model. WaitForFtdiNodesAsync polls that list and narrows it by serial-number
 * prefix. It compares each snapshot with the previous one using Same, and returns once the set has
 * been non-empty and unchanged for stableFor, or when the timeout passes.
 */
using NorraVio.Ftdi.FluentInterface;
using NorraVio.Hardware.Extensions;
using Microsoft.Extensions.Logging;

namespace NorraVio.Device;

public class UsbNodesProvider : IUsbNodesProvider
{
    private readonly IFluentFtdi _fluent;
    private readonly ILogger<UsbNodesProvider> _logger;

    public UsbNodesProvider(IFluentFtdiFactory fluentFtdiFactory, ILogger<UsbNodesProvider> logger)
    {
        _logger = logger.ForScoped("USB Detection");
        // A single fluent FTDI instance is created per provider and reused for every device list
        // query.
        _fluent = fluentFtdiFactory.Create();
    }


    private List<UsbNode> GetUsbNodes(string idModel, string idSerialShort, string deviceNumber)
    {
        return FtdiLock.WriteLock(() =>
        {
            _fluent.GetDeviceList(out var nodes);

            var result = nodes
                .Where(item => item.Description.StartsWith(idModel))
                .Select(item => new UsbNode(item.SerialNumber, item.Description, item.LocId))
                .ToList();

            _logger.LogInformation(
                "Received device list for Model {Model}_{SerialShort}, DeviceNumber: {DeviceNumber} : {@Nodes}",
                idModel, idSerialShort, deviceNumber, result.Select(i => $"{i.Description}-{i.SerialNumber.FirstOrDefault()}").ToArray());
            return result;
        });
    }

    /// <summary>
    /// Wartet, bis FTDI-Nodes erscheinen UND die Liste über Samples identisch bleibt.
    /// </summary>
    public async Task<List<UsbNode>> WaitForFtdiNodesAsync(
        UsbDetectionData msg,
        TimeSpan timeout,
        TimeSpan pollInterval,
        TimeSpan stableFor,
        CancellationToken ct)
    {
        // last starts empty, so an empty poll counts as unchanged, and a timeout with no nodes
        // found returns an empty list.
        var last = new List<UsbNode>();
        var lastChange = DateTime.UtcNow;
        var deadline = DateTime.UtcNow + timeout;

        while (DateTime.UtcNow < deadline && !ct.IsCancellationRequested)
        {
            var current = GetUsbNodes(msg.ID_MODEL, msg.ID_SERIAL_SHORT, msg.DEVNUM)
                .Where(n => n.SerialNumber.StartsWith(msg.ID_SERIAL_SHORT))
                .ToList();

            // Unterschied -> neuen Zeitpunkt merken
            if (!Same(current, last))
            {
                last = current;
                lastChange = DateTime.UtcNow;
            }

            // Nodes vorhanden UND über stableFor nichts geändert -> bereit
            if (last.Count > 0 && (DateTime.UtcNow - lastChange) >= stableFor)
                return last;

            // Cancellation during the delay throws TaskCanceledException instead of returning the
            // snapshot; cancellation noticed by the loop condition returns last.
            await Task.Delay(pollInterval, ct).ConfigureAwait(false);
        }

        // Timeout: current (letzter Snapshot)
        return last;
    }

    /// <summary>
    /// Vergleicht zwei Node-Listen auf Set-Gleichheit anhand SerialNumber + LocationId.
    /// </summary>
    private static bool Same(List<UsbNode> a, List<UsbNode> b)
    {
        // Sorting both lists makes the comparison independent of enumeration order; duplicate
        // entries still count, so the lists must match entry for entry.
        var A = a.Select(n => (n.SerialNumber, n.LocationId)).OrderBy(x => x.SerialNumber).ThenBy(x => x.LocationId);
        var B = b.Select(n => (n.SerialNumber, n.LocationId)).OrderBy(x => x.SerialNumber).ThenBy(x => x.LocationId);
        return A.SequenceEqual(B);
    }
}
