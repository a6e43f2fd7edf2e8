/*
 * Validates the command that moves a composer step up one position. Like its decrement
 * counterpart, it includes only the shared step id rules.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step;

public class IncrementComposerStepPositionValidator : CommandValidator<IncrementComposerStepPosition> {
    public IncrementComposerStepPositionValidator() {
        // Position bounds are not checked here. This validator only applies the rules from the
        // step id component.
        Include(new ComposerStepId<IncrementComposerStepPosition>());
    }
}
