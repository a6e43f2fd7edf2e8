/*
 * Validates the command that deletes a composer step. It includes only the shared step id rules,
 * because that is all the command needs checked.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step;

public class DeleteComposerStepValidator : CommandValidator<DeleteComposerStep> {
    public DeleteComposerStepValidator() {
        // Any rule added to the step id component also applies here and to every other step
        // command that includes it.
        Include(new ComposerStepId<DeleteComposerStep>());
    }
}
