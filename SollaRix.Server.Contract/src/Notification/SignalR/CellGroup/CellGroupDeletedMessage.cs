/*
 * Immutable record holding an aggregate identifier and version number alongside a cell group
 * identifier.
 */
using System;

namespace SollaRix.Server.Contract.Notification.SignalR.CellGroup;

public record CellGroupDeletedMessage : IConcurrentSignalRMessage
{
    public Guid AggregateId { get; init; }

    public long VersionNumber { get; init; }

    public Guid CellGroupId { get; init; }
}
