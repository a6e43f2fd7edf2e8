/*
 * Exposes an init-only ExperimentId Guid, which stays fixed after the command object is
 * initialized.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;

public interface IExperimentId : ICommand
{
    Guid ExperimentId { get; init; }
}
