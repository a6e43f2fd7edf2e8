/*
 * Exposes a read-write GraphId Guid on commands implementing this interface.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators.Components;

public interface IGraphId : ICommand
{
    Guid GraphId { get; set; }
}
