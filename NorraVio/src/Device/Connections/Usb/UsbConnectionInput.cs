namespace NorraVio.Device.Connections.Usb;

using System;
using NorraVio.Infrastructure;

public class UsbConnectionInput
{
    public ConnectionId ConnectionId { get; }
    public string DeviceAlias { get; set; }
    /// <summary>
    /// Stays empty until the factory stamps the host address.
    /// </summary>
    public string IpAddress { get; set; } = string.Empty;
    public TimeSpan HeartbeatInterval { get; }
    /// <summary>
    /// These retry limits are defaults that callers may override before creating the connection.
    /// </summary>
    public int MaxRetryConnectCount { get; set; } = 4;
    public int MaxRetryGetFirmwareVersion { get; set; } = 3;
    public int MaxRetrySendPrintHardwareInfo { get; set; } = 5;
    public int MaxRetryFirmwareInstallation { get; set; } = 5;
    public int MillisecondsDelayForResetAfterFirmwareInstall { get; set; } = 2200; // The process resets the device, then it takes a few seconds to do so. Leave it enough time to complete.

    public UsbConnectionInput(ConnectionId connectionId, string deviceAlias, TimeSpan heartbeatInterval)
    {
        ConnectionId = connectionId;
        DeviceAlias = deviceAlias;
        HeartbeatInterval = heartbeatInterval;
    }
}
