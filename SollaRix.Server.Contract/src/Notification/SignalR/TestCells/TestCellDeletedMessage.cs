/*
 * Carries only the ID of a test cell, with no other data.
 */
using JetBrains.Annotations;

namespace SollaRix.Server.Contract.Notification.SignalR.TestCells;

[PublicAPI]
public record TestCellDeletedMessage: IConcurrentSignalRMessage
{
    public required Guid TestCellId { get; init; }
};
