/*
 * Exposes a read-write CellGroupId Guid on commands implementing this interface, readable through
 * one type.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.Validators.Components;

public interface ICellGroupId : ICommand
{
    Guid CellGroupId { get; set; }
}
