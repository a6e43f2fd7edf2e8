/*
 * Command giving a composer step a new name.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

[BelongsToAggregate(typeof(ComposerAggregate))]
public class RenameComposerStep : CommandBase, IComposerStepId, IComposerStepName
{
    /// <summary>
    /// IComposerStepId and IComposerStepName expose the target id and the new name to their
    /// separate validator components.
    /// </summary>
    public Guid ComposerStepId { get; set; }
    public string Name { get; set; }
}
