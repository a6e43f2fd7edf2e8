/*
 * Validates the command that moves a composer step down one position. It includes only the step id
 * rules, because the command carries nothing else to check.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step;

public class DecrementComposerStepPositionValidator : CommandValidator<DecrementComposerStepPosition> {
    public DecrementComposerStepPositionValidator() {
        // Whether the step can actually move, for example when it is already at an end, is not
        // checked by this validator.
        Include(new ComposerStepId<DecrementComposerStepPosition>());
    }
}
