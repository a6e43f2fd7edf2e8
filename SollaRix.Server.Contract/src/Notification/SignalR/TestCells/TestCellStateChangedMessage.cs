/*
 * Carries a test cell's ID and state; unlike the created message, the state property is named
 * TestCellState.
 */
using JetBrains.Annotations;

namespace SollaRix.Server.Contract.Notification.SignalR.TestCells;

[PublicAPI]
public record TestCellStateChangedMessage : IConcurrentSignalRMessage
{
    public required Guid TestCellId { get; init; }
    public required TestCellStateEnum TestCellState { get; init; }
};
