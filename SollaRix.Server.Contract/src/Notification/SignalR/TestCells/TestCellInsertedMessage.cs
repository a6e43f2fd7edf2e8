/*
 * Carries a test cell's ID, an InsertedStateEnum value, a HasPatButton flag and a channel ID, all
 * required at creation.
 */
using JetBrains.Annotations;

namespace SollaRix.Server.Contract.Notification.SignalR.TestCells;

[PublicAPI]
public record TestCellInsertedMessage : IConcurrentSignalRMessage
{
    public required Guid TestCellId { get; init; }
    public required bool HasPatButton { get; init; }
    public required InsertedStateEnum InsertedStateEnum { get; init; }
    
    public required Guid ChannelId { get; init; }
};
