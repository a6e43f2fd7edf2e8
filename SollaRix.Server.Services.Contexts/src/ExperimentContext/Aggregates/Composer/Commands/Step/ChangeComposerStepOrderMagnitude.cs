/*
 * Command data asking the ComposerAggregate to set a composer step's order of magnitude as a bare
 * decimal, with no SI prefix, for the step named by ComposerStepId.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

[BelongsToAggregate(typeof(ComposerAggregate))]
public class ChangeComposerStepOrderMagnitude : CommandBase, IComposerStepId, IComposerStepOrderMagnitude
{
    public Guid ComposerStepId { get; set; }
    public decimal OrderMagnitude { get; set; }
}
