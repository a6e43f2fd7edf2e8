/*
 * Immutable record naming a test cell, its experiment and cell group; all four members must be set
 * at creation.
 */
using JetBrains.Annotations;

namespace SollaRix.Server.Contract.Notification.SignalR.TestCells;

[PublicAPI]
public record ExperimentTestCellStateChangedMessage : IConcurrentSignalRMessage
{
    public required Guid TestCellId { get; init; }
    public required Guid ExperimentId { get; init; }
    
    public required Guid CellGroupId { get; init; }
    
    public required long ExperimentVersionNumber { get; init; }
};
