/*
 * Command removing one condition from a limit of a composer step, addressed by step, limit and
 * condition ids.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

[BelongsToAggregate(typeof(ComposerAggregate))]
public class DeleteLimitCondition : CommandBase, IComposerStepId, ILimitId, ILimitConditionId
{
    /// <summary>
    /// Each id is exposed through its own interface, so the step, limit and condition validators
    /// each read only the id they need.
    /// </summary>
    public Guid ComposerStepId { get; set; }
    public Guid LimitId { get; set; }
    public Guid LimitConditionId { get; set; }
}
