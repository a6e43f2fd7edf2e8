/*
 * Immutable record giving three separate cell counts for one cell group of an experiment, tagged
 * with a version number.
 */
using System;

namespace SollaRix.Server.Contract.Notification.SignalR.CellGroup;

public record CellGroupNumberOfCellsChangedMessage : IConcurrentSignalRMessage
{
    public Guid ExperimentId { get; init; }

    public Guid CellGroupId { get; init; }

    public long VersionNumber { get; init; }

    public int NumberOfCells { get; init; }

    public int NumberOfCellsInAssembly { get; init; }

    public int NumberOfCellsInAssignment { get; init; }
}
