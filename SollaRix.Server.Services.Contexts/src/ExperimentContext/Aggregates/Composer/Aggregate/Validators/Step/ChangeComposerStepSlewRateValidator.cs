/*
 * Validates the command that changes a composer step's slew rate by combining the shared step id
 * rules with the slew rate rules.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step;

public class ChangeComposerStepSlewRateValidator : CommandValidator<ChangeComposerStepSlewRate> {
    public ChangeComposerStepSlewRateValidator() {
        Include(new ComposerStepId<ChangeComposerStepSlewRate>());
        // The slew rate rules come entirely from the component, so changing that component changes
        // every command validator that includes it.
        Include(new ComposerStepSlewRate<ChangeComposerStepSlewRate>());
    }
}
