using MessagePack;

namespace SollaRix.Server.Contract.Notification.SignalR.Device;

/// <summary>
///   The information of a device has changed.
/// </summary>
/// <param name="DeviceId"> The device id of the device. </param>
/// <param name="ControllerTargetVersion"> The target version of the controller. </param>
/// <param name="ControllerCurrentVersion"> The current version of the controller. </param>
/// <param name="OsVersion"> The current operating system version. </param>
/// <param name="IpAddress"> The current ip address of the device. </param>
/// <param name="Hostname"> The hostname of the device. </param>
/// <param name="UpdateRequired"> If the device requires an update. </param>
/// <param name="DeviceVersionNumber"> The version number of the device. </param>
[MessagePackObject]
public record DeviceInfoChangedMessage : IConcurrentSignalRMessage
{
    /// <summary>
    ///   Device id of the device.
    /// </summary>
    [Key(0)]
    public Guid DeviceId { get; init; }

    /// <summary>
    ///   The target version of the controller.
    /// </summary>
    [Key(1)]
    public Version? ControllerTargetVersion { get; init; }

    /// <summary>
    ///   The current version of the controller.
    /// </summary>
    [Key(2)]
    public Version? ControllerCurrentVersion { get; set; }

    /// <summary>
    ///   The current operating system version.
    /// </summary>
    [Key(3)]
    public string? OsVersion { get; init; }

    /// <summary>
    ///   The current ip address of the device.
    /// </summary>
    [Key(4)]
    public string? IpAddress { get; init; }

    /// <summary>
    ///   The hostname of the device.
    /// </summary>
    [Key(5)]
    public string? Hostname { get; init; }

    /// <summary>
    ///   If the device requires an update.
    /// </summary>
    [Key(6)]
    public bool UpdateRequired { get; init; }

    /// <summary>
    ///   The version number of the device.
    /// </summary>
    [Key(7)]
    public long DeviceVersionNumber { get; set; }
}
