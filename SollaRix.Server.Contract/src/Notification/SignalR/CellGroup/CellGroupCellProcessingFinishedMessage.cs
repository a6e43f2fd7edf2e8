/*
 * Immutable record naming an experiment and cell group with an experiment version number.
 */
using System;

namespace SollaRix.Server.Contract.Notification.SignalR.CellGroup;

public record CellGroupCellProcessingFinishedMessage : IConcurrentSignalRMessage
{
    public Guid ExperimentId { get; init; }

    public Guid CellGroupId { get; init; }

    public long ExperimentVersionNumber { get; init; }
}
