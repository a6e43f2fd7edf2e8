using System;

namespace SollaRix.Server.Contract.Notification.SignalR.TestCells;

/// <summary>
///     Represents a signalR message that signals that a cell build was disassembled.
/// </summary>
public record CellBuildDisassembledMessage : IConcurrentSignalRMessage
{
    /// <summary>
    ///     Gets the cell build identifier - The cell build that was disassembled in the backend.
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
}
