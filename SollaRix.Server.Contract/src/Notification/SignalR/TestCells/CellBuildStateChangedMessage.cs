using System;

namespace SollaRix.Server.Contract.Notification.SignalR.TestCells;

/// <summary>
///     Represents a signalR message that signals that a cell build has changed state.
/// </summary>
public record CellBuildStateChangedMessage : IConcurrentSignalRMessage
{
    /// <summary>
    ///     Gets the cell build identifier - The cell build that has changed state.
    /// </summary>
    /// <value>
    ///     The cell build identifier.
    /// </value>
    public Guid CellBuildId { get; init; }

    /// <summary>
    ///     Gets the experiment version number.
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
