/*
 * Validates a DuplicateStep command with the shared ComposerStepId rule set and no rules of its
 * own.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.DuplicateStep
{
    public class DuplicateStepValidator : CommandValidator<DuplicateStep>
    {
        public DuplicateStepValidator()
        {
            // Include merges that set's rules into this validator.
            Include(new ComposerStepId<DuplicateStep>());

        }
    }
}
