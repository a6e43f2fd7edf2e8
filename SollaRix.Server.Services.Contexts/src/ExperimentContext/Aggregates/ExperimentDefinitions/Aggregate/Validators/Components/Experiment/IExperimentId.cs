/*
 * Exposes a read-write ExperimentId Guid on commands; the execution-channel variant makes it
 * init-only instead.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Experiment;

public interface IExperimentId : ICommand
{

    Guid ExperimentId { get; set; }
}
