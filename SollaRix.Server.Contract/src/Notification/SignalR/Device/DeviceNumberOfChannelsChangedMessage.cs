using MessagePack;

namespace SollaRix.Server.Contract.Notification.SignalR.Device;

/// <summary>
///   The channel counters of a device have been calculated again.
/// </summary>
[MessagePackObject]
public record DeviceNumberOfChannelsChangedMessage : IConcurrentSignalRMessage
{
    [Key(0)]
    public Guid DeviceId { get; init; }

    [Key(1)]
    public int NumberOfAvailableChannels { get; init; }

    [Key(2)]
    public int NumberOfFreeChannels { get; init; }

    [Key(3)]
    public int NumberOfOccupiedChannels { get; init; }

    [Key(4)]
    public int NumberOfTestingChannels { get; init; }
}
