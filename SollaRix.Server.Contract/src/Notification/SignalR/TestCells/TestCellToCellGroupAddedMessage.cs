/*
 * Names a test cell, experiment and cell group by ID, but unlike the experiment-prefixed variant
 * carries no version number.
 */
using JetBrains.Annotations;

namespace SollaRix.Server.Contract.Notification.SignalR.TestCells;

[PublicAPI]
public record TestCellToCellGroupAddedMessage : IConcurrentSignalRMessage
{
    public required Guid TestCellId { get; init; }
    
    public required Guid ExperimentId { get; init; }
    
    public required Guid CellGroupId { get; init; }
};
