/*
 * Validates ChangeComposerStepAmplitude commands by combining two reusable rule components, one
 * checking the step id and one checking the amplitude, both registered in the constructor.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step;

public class ChangeComposerStepAmplitudeValidator : CommandValidator<ChangeComposerStepAmplitude>
{
    public ChangeComposerStepAmplitudeValidator()
    {
        Include(new ComposerStepId<ChangeComposerStepAmplitude>());
        Include(new ComposerStepAmplitude<ChangeComposerStepAmplitude>());
    }
}
