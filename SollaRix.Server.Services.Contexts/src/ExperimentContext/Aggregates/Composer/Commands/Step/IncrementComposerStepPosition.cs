/*
 * Command naming one composer step whose position is to be incremented, picked by ComposerStepId
 * through IComposerStepId.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

[BelongsToAggregate(typeof(ComposerAggregate))]
public class IncrementComposerStepPosition : CommandBase, IComposerStepId
{
    public Guid ComposerStepId { get; set; }
}
