/*
 * Validates the command that creates a composer step. It requires only the step id rules and the
 * type rules, so no other step settings are checked at creation.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step;

public class CreateComposerStepValidator : CommandValidator<CreateComposerStep> {
    public CreateComposerStepValidator() {
        Include(new ComposerStepId<CreateComposerStep>());
        // The type component is shared with ChangeComposerStepTypeValidator, so creating a step
        // and retyping it apply the same type rules.
        Include(new ComposerStepType<CreateComposerStep>());
    }
}
