/*
 * Command data asking the ComposerAggregate to set a composer step's average; unlike the amplitude
 * or frequency commands, it carries a bare decimal with no SI prefix.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

[BelongsToAggregate(typeof(ComposerAggregate))]
public class ChangeComposerStepAverage : CommandBase, IComposerStepId, IComposerStepAverage
{
    public decimal Average { get; set; }
    public Guid ComposerStepId { get; set; }
}
