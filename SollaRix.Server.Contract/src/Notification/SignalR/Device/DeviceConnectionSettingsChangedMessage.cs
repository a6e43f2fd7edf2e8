using MessagePack;

namespace SollaRix.Server.Contract.Notification.SignalR.Device;

/// <summary>
///   Device connection settings have changed.
/// </summary>
/// <param name="DeviceId"> The device id of the device. </param>
/// <param name="ConnectionSettings"> The new connection settings to the device. </param>
/// <param name="VersionNumber"> The new version number of the device. </param>
[MessagePackObject]
public record DeviceConnectionSettingsChangedMessage : IConcurrentSignalRMessage
{
    /// <summary>
    ///   Device id of the device.
    /// </summary>
    [Key(0)]
    public Guid DeviceId { get; init; }

    /// <summary>
    ///   New connection settings to the device.
    /// </summary>
    [Key(1)]
    public string? ConnectionSettings { get; init; }

    /// <summary>
    ///   New version number of the device.
    /// </summary>
    [Key(2)]
    public long VersionNumber { get; init; }
}
