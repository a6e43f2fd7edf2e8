/*
 * Command data asking the ComposerAggregate to set how many frequencies per decade a composer step
 * uses; the count is a plain int with no prefix and no stated range.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

[BelongsToAggregate(typeof(ComposerAggregate))]
public class ChangeComposerStepFrequenciesPerDecade : CommandBase, IComposerStepId, IComposerStepFrequenciesPerDecade
{
    public Guid ComposerStepId { get; set; }
    public int FrequenciesPerDecade { get; set; }
}
