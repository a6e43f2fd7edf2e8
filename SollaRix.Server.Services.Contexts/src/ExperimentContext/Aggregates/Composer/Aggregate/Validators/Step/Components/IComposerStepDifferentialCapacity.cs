/*
 * Carries differential capacity with a nullable prefix, whereas the step interface keeps a
 * non-nullable DifferentialCapacitySiPrefix.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

public interface IComposerStepDifferentialCapacity : ICommand
{
	decimal DifferentialCapacity { get; set; }
	SiPrefixEnum? SiPrefix { get; set; }
}
