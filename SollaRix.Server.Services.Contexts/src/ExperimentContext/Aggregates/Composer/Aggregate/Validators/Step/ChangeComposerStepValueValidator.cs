/*
 * Validates the command that changes a composer step's value by combining the shared step id rules
 * with the value rules from the component.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step;

public class ChangeComposerStepValueValidator : CommandValidator<ChangeComposerStepValue> {
    public ChangeComposerStepValueValidator() {
        Include(new ComposerStepId<ChangeComposerStepValue>());
        // All checks on the value come from the component, and this constructor adds none of its
        // own.
        Include(new ComposerStepValue<ChangeComposerStepValue>());
    }
}
