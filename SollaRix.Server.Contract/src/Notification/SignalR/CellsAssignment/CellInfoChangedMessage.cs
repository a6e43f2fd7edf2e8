/*
 * Reports a channel's changed cell flags, which MessagePack serializes as a map keyed by property
 * names.
 */
using MessagePack;

namespace SollaRix.Server.Contract.Notification.SignalR.CellsAssignment;

[MessagePackObject(keyAsPropertyName: true)]
public record CellInfoChangedMessage : IConcurrentSignalRMessage
{
    public Guid ChannelId { get; init; }
    public bool HasPatButton { get; init; }
    public bool IsAssignable { get; init; }
}
