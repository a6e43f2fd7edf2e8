/*
 * Immutable record shaped like the cell-assigned message: experiment, cell group and cell
 * identifiers, version and assignment flag.
 */
using System;

namespace SollaRix.Server.Contract.Notification.SignalR.CellsAssembly;

public record CellAssemblyCellAssignmentRemovedMessage : IConcurrentSignalRMessage
{
    public Guid ExperimentId { get; init; }

    public Guid CellGroupId { get; init; }

    public Guid ExperimentCellId { get; init; }

    public long ExperimentVersionNumber { get; init; }

    public bool IsAssigned { get; init; }
}
