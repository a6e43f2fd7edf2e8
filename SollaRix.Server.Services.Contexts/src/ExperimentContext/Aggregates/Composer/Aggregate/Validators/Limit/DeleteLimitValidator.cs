/*
 * Checks a DeleteLimit command only for a present, non-empty limit id and step id, via the shared
 * components.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit;

public class DeleteLimitValidator : CommandValidator<DeleteLimit>
{
    public DeleteLimitValidator()
    {
        // Limit id rules are added before step id rules, so their errors come first, unlike the
        // order in LimitValidator.
        Include(new LimitId<DeleteLimit>());
        Include(new ComposerStepId<DeleteLimit>());
    }
}
