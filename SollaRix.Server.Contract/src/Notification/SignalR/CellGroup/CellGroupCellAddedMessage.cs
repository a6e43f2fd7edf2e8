/*
 * Immutable record pairing experiment, cell group and experiment cell identifiers with an
 * experiment version number.
 */
using System;

namespace SollaRix.Server.Contract.Notification.SignalR.CellGroup;

public record CellGroupCellAddedMessage : IConcurrentSignalRMessage
{
    public Guid ExperimentId { get; init; }

    public Guid CellGroupId { get; init; }

    public Guid ExperimentCellId { get; init; }

    public long ExperimentVersionNumber { get; init; }
}
