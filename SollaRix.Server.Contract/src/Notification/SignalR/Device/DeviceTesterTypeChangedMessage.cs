using MessagePack;

namespace SollaRix.Server.Contract.Notification.SignalR.Device;

/// <summary>
///   The tester type of a device has been changed.
/// </summary>
[MessagePackObject]
public record DeviceTesterTypeChangedMessage : IConcurrentSignalRMessage
{
    [Key(0)]
    public Guid DeviceId { get; init; }

    [Key(1)]
    public long DeviceVersionNumber { get; init; }

    [Key(2)]
    public string? TesterType { get; init; }
}
