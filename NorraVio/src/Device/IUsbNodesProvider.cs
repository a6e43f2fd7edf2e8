/*
 * Contract for polling, within a timeout, until FTDI USB nodes for a detection message stay stable
 * long enough.
 */
using NorraVio.Board.FirmwareDetect;
using NorraVio.Ftdi.Ftdi;
using System;
using System.Collections.Generic;

namespace NorraVio.Device;

public interface IUsbNodesProvider
{
    Task<List<UsbNode>> WaitForFtdiNodesAsync(UsbDetectionData msg, TimeSpan timeout, TimeSpan pollInterval, TimeSpan stableFor, CancellationToken ct);
}
