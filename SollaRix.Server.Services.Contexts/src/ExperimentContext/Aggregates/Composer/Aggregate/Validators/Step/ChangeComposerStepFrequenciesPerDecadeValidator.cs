/*
 * Validates the command that changes how many frequencies a composer step uses per decade. Its
 * constructor registers the step id component and the frequencies-per-decade component.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step;

public class ChangeComposerStepFrequenciesPerDecadeValidator : CommandValidator<ChangeComposerStepFrequenciesPerDecade> {
    public ChangeComposerStepFrequenciesPerDecadeValidator() {
        Include(new ComposerStepId<ChangeComposerStepFrequenciesPerDecade>());
        // Each Include builds a new component instance, so every validator of this kind carries
        // its own copy of the shared rules.
        Include(new ComposerStepFrequenciesPerDecade<ChangeComposerStepFrequenciesPerDecade>());
    }
}
