using MessagePack;

namespace SollaRix.Server.Contract.Notification.SignalR.Device;

/// <summary>
///   Device name has been changed.
/// </summary>
/// <param name="DeviceId"> The device id of the device. </param>
/// <param name="DeviceName"> The new device name. </param>
/// <param name="VersionNumber"> The new version number of the device. </param>
[MessagePackObject]
public record DeviceNameChangedMessage : IConcurrentSignalRMessage
{
    /// <summary>
    ///   Device id of the device.
    /// </summary>
    [Key(0)]
    public Guid DeviceId { get; init; }

    /// <summary>
    ///   New device name for the device.
    /// </summary>
    [Key(1)]
    public string? DeviceName { get; init; }

    /// <summary>
    ///   New version number of the device.
    /// </summary>
    [Key(2)]
    public long VersionNumber { get; init; }
}
