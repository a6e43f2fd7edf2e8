/*
 * Mirrors ExperimentTestCellStateChangedMessage member for member; as a record it compares by
 * value, so equal IDs and version mean equal messages.
 */
using JetBrains.Annotations;

namespace SollaRix.Server.Contract.Notification.SignalR.TestCells;

[PublicAPI]
public record ExperimentTestCellToCellGroupAddedMessage : IConcurrentSignalRMessage
{
    public required Guid TestCellId { get; init; }
    public required Guid ExperimentId { get; init; }
    
    public required Guid CellGroupId { get; init; }
    
    public required long ExperimentVersionNumber { get; init; }
};
