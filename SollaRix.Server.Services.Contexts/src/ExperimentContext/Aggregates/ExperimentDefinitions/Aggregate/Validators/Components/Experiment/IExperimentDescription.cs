/*
 * Exposes a read-write experiment Description string on commands implementing this interface.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Experiment;

public interface IExperimentDescription : ICommand
{

    string Description { get; set; }
}
