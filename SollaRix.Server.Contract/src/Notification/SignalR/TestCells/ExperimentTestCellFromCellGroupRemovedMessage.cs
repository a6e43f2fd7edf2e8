using System;

namespace SollaRix.Server.Contract.Notification.SignalR.TestCells;

/// <summary>
///     Represents a signalR message that signals that a test cell has been removed from an experiment's cell group.
/// </summary>
public record ExperimentTestCellFromCellGroupRemovedMessage : IConcurrentSignalRMessage
{
    /// <summary>
    ///     Gets the test cell identifier.
    /// </summary>
    /// <value>
    ///     The test cell identifier.
    /// </value>
    public Guid TestCellId { get; init; }

    /// <summary>
    ///     Gets the experiment identifier.
    /// </summary>
    /// <value>
    ///     The experiment identifier.
    /// </value>
    public Guid ExperimentId { get; init; }

    /// <summary>
    ///     Gets the cell group identifier - The cellGroup where the test cell has been removed from.
    /// </summary>
    /// <value>
    ///     The cell group identifier.
    /// </value>
    public Guid CellGroupId { get; init; }

    /// <summary>
    ///     Gets the experiment version number.
    /// </summary>
    /// <value>
    ///     The experiment version number.
    /// </value>
    public long ExperimentVersionNumber { get; init; }
}
