/*
 * Exposes a CellGroupId Guid on aggregate events, unlike the command interfaces of the same name.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events;

public interface ICellGroupId : IAggregateEvent
{
    Guid CellGroupId { get; set; }
}
