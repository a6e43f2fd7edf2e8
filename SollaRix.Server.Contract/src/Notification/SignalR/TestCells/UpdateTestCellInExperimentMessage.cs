/*
 * Combines test cell, experiment and cell group IDs with a version number; unlike its siblings, it
 * implements no interface.
 */
using JetBrains.Annotations;

namespace SollaRix.Server.Contract.Notification.SignalR.TestCells;

[PublicAPI]
public record UpdateTestCellInExperimentMessage 
{
    /// <summary>
    /// Plain string, so the type itself places no limit on which event names it holds.
    /// </summary>
    public required string EventType { get; init; }
    public required Guid TestCellId { get; init; }
    public required Guid ExperimentId { get; init; }
    public required Guid CellGroupId { get; init; }
    public required long ExperimentVersionNumber { get; init; }
};
