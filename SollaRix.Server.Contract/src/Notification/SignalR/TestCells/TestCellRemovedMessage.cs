/*
 * Carries a test cell's ID and an InsertedStateEnum value, the same state type the inserted
 * message uses.
 */
using JetBrains.Annotations;

namespace SollaRix.Server.Contract.Notification.SignalR.TestCells;

[PublicAPI]
public record TestCellRemovedMessage : IConcurrentSignalRMessage
{
    public required Guid TestCellId { get; init; }
    public required InsertedStateEnum InsertedStateEnum { get; init; }
};
