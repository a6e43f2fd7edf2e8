/*
 * Exposes a CellGroupId Guid on commands; the Events interface of the same name extends
 * IAggregateEvent instead.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

public interface ICellGroupId : ICommand
{
    Guid CellGroupId { get; set; }
}
