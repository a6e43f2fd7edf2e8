/*
 * Checks a DeleteLimitCondition command only for its three identifiers, step, limit and condition,
 * using the same id components LimitConditionValidator includes but none of its field, operator or
 * prefix rules.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit;

public class DeleteLimitConditionValidator : CommandValidator<DeleteLimitCondition>
{
    public DeleteLimitConditionValidator()
    {
        // Errors are reported in this include order.
        Include(new ComposerStepId<DeleteLimitCondition>());
        Include(new LimitId<DeleteLimitCondition>());
        Include(new LimitConditionId<DeleteLimitCondition>());
    }
}
