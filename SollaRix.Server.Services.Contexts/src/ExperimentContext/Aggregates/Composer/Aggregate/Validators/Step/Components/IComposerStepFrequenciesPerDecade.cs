/*
 * Exposes frequencies per decade as an int, matching the type of the EIS step property.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

public interface IComposerStepFrequenciesPerDecade : ICommand
{
	int FrequenciesPerDecade { get; set; }
}
