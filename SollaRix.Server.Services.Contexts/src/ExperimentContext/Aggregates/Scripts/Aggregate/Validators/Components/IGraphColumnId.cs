/*
 * Exposes a read-write GraphColumnId Guid on commands implementing this interface.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;

public interface IGraphColumnId : ICommand
{
    Guid GraphColumnId { get; set; }
}
