using MessagePack;

namespace SollaRix.Server.Contract.Notification.SignalR.Device;

/// <summary>
///   The picture of a device has been changed.
/// </summary>
[MessagePackObject]
public record DevicePictureChangedMessage : IConcurrentSignalRMessage
{
    [Key(0)]
    public Guid DeviceId { get; init; }

    [Key(1)]
    public long DeviceVersionNumber { get; init; }

    /// <summary>
    ///   Base64 encoded representation of the new device picture.
    /// </summary>
    [Key(2)]
    public string? Base64Picture { get; init; }
}
