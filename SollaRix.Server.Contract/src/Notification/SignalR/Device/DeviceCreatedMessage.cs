using MessagePack;

namespace SollaRix.Server.Contract.Notification.SignalR.Device;

/// <summary>
///   Device has been created.
/// </summary>
/// <param name="DeviceId"> The device id of the device. </param>
/// <param name="DeviceVersionNumber"> The version number of the device. </param>
/// <param name="Base64Picture"> Base 64 encoded represenation of the device picture. </param>
/// <param name="DeviceName"> The name of the device. </param>
/// <param name="ConnectionSetting"> The connection setting of the device. </param>
/// <param name="TesterType"> The tester type of the device. </param>
[MessagePackObject]
public record DeviceCreatedMessage : IConcurrentSignalRMessage
{
    /// <summary>
    ///   Device id of the device.
    /// </summary>
    [Key(0)]
    public Guid DeviceId { get; init; }

    /// <summary>
    ///   Version number of the device.
    /// </summary>
    [Key(1)]
    public long DeviceVersionNumber { get; init; }

    /// <summary>
    ///   Base64 encoded representation of the device picture.
    /// </summary>
    [Key(2)]
    public string? Base64Picture { get; init; }

    /// <summary>
    ///   Name of the device.
    /// </summary>
    [Key(3)]
    public string? DeviceName { get; init; }

    /// <summary>
    ///   Connection setting of the device.
    /// </summary>
    [Key(4)]
    public string? ConnectionSetting { get; init; }

    /// <summary>
    ///   Tester type of the device.
    /// </summary>
    [Key(5)]
    public string? TesterType { get; init; }
}
