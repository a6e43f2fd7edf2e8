/*
 * Validates the command that changes a composer step's starting frequency by combining the shared
 * step id rules with the from-frequency rules.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step;

public class ChangeComposerStepFromFrequencyValidator : CommandValidator<ChangeComposerStepFromFrequency> {
    public ChangeComposerStepFromFrequencyValidator() {
        Include(new ComposerStepId<ChangeComposerStepFromFrequency>());
        // The from-frequency component only sees this command, so any check that compares the
        // start frequency with the end frequency cannot be done here.
        Include(new ComposerStepFromFrequency<ChangeComposerStepFromFrequency>());
    }
}
