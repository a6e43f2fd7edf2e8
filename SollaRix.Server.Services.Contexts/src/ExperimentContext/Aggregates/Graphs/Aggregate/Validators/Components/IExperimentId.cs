/*
 * Exposes a read-write ExperimentId Guid on commands implementing this interface.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate.Validators.Components;

public interface IExperimentId : ICommand
{
    Guid ExperimentId { get; set; }
}
