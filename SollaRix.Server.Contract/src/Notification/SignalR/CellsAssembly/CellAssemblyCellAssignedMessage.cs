/*
 * Immutable record locating an experiment cell in a cell group and experiment, with an experiment
 * version number and an assignment flag.
 */
using System;

namespace SollaRix.Server.Contract.Notification.SignalR.CellsAssembly;

public record CellAssemblyCellAssignedMessage : IConcurrentSignalRMessage
{
    public Guid ExperimentId { get; init; }

    public Guid CellGroupId { get; init; }

    public Guid ExperimentCellId { get; init; }

    public long ExperimentVersionNumber { get; init; }

    public bool IsAssigned { get; init; }
}
