/*
 * Validates the command that changes a composer step's end frequency by combining the shared step
 * id rules with the to-frequency rules.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step;

public class ChangeComposerStepToFrequencyValidator : CommandValidator<ChangeComposerStepToFrequency> {
    public ChangeComposerStepToFrequencyValidator() {
        Include(new ComposerStepId<ChangeComposerStepToFrequency>());
        // This component checks the end frequency on its own, without reference to the
        // from-frequency value of the step.
        Include(new ComposerStepToFrequency<ChangeComposerStepToFrequency>());
    }
}
