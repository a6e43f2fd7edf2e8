/*
 * Exposes a read-write experiment Name string on commands implementing this interface.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Experiment;

public interface IExperimentName: ICommand
{

    string Name { get; set; }
}
