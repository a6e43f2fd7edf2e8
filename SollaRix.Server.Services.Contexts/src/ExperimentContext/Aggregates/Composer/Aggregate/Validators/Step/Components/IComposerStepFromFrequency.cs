/*
 * Carries the sweep start frequency with a nullable prefix. The EIS step names the same pair From
 * and FromSiPrefix.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

public interface IComposerStepFromFrequency : ICommand
{
	decimal FromFrequency { get; set; }
	SiPrefixEnum? SiPrefix { get; set; }
}
