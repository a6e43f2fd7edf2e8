using System;

namespace SollaRix.Server.Contract.Notification.SignalR.TestCells;

/// <summary>
///     Represents a signalR message that signals that a cell build was created..
/// </summary>
public record CellBuildCreatedMessage : IConcurrentSignalRMessage
{
    /// <summary>
    ///     Gets the test cell identifier.
    ///     This is the testCell being added to the experiment by sending this notification.
    /// </summary>
    /// <value>
    ///     The test cell identifier.
    /// </value>
    public Guid CellBuildId { get; init; }

    /// <summary>
    ///     Gets the experiment identifier.
    /// </summary>
    /// <value>
    ///     The experiment identifier.
    /// </value>
    public Guid ExperimentId { get; init; }

    /// <summary>
    ///     Gets the cell group identifier.
    /// </summary>
    /// <value>
    ///     The cell group identifier.
    /// </value>
    public Guid CellGroupId { get; init; }

    /// <summary>
    ///     Gets the experiment version number. The testCell is added at this versionNumber..
    /// </summary>
    /// <value>
    ///     The experiment version number.
    /// </value>
    public long VersionNumber { get; init; }

    /// <summary>
    ///     Gets the state of the test cell.
    /// </summary>
    /// <value>
    ///     The state of the test cell.
    /// </value>
    public TestCellStateEnum TestCellStateEnum { get; init; }
}
