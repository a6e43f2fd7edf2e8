using MessagePack;

namespace SollaRix.Server.Contract.Notification.SignalR.Device;

/// <summary>
///   A device must be read again; sent when its settings have been deleted.
/// </summary>
[MessagePackObject]
public record UpdateDeviceMessage : IConcurrentSignalRMessage
{
    [Key(0)]
    public Guid DeviceId { get; init; }
}
