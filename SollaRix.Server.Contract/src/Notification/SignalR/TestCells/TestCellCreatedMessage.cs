/*
 * Carries a test cell's ID and a TestCellStateEnum value; both must be supplied on construction.
 */
using JetBrains.Annotations;

namespace SollaRix.Server.Contract.Notification.SignalR.TestCells;

[PublicAPI]
public record TestCellCreatedMessage : IConcurrentSignalRMessage
{
    public required Guid TestCellId { get; init; }
    public required TestCellStateEnum TestCellStateEnum { get; init; }
};
