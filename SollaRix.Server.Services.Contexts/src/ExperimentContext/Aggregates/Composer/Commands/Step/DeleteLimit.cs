/*
 * Command removing one limit from a composer step, addressed by both ids.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

[BelongsToAggregate(typeof(ComposerAggregate))]
public class DeleteLimit : CommandBase, IComposerStepId, ILimitId
{
    /// <summary>
    /// Implementing IComposerStepId and ILimitId lets step and limit validator components check
    /// each id separately.
    /// </summary>
    public Guid ComposerStepId { get; set; }
    public Guid LimitId { get; set; }
}
