/*
 * Carries a decimal amplitude and a nullable prefix. The two are separate, so a number can arrive
 * without its prefix, and the missing prefix can be caught as null.
 */
using CurrentRangeEnum=SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer.CurrentRangeEnum;
using SiPrefixEnum=SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer.SiPrefixEnum;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

public interface IComposerStepAmplitude : ICommand
{
	decimal Amplitude { get; set; }
	SiPrefixEnum? SiPrefix { get; set; }
}
