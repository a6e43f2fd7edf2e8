/*
 * Command carrying a new description text for a composer, with no logic of its own.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Composer.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;

[BelongsToAggregate(typeof(ComposerAggregate))]
public class ChangeComposerDescription : CommandBase, IComposerDescription
{
    /// <summary>
    /// Implements IComposerDescription from the validator components namespace, so checks written
    /// against that interface can read this text; nothing here rejects null.
    /// </summary>
    public string Description { get; set; }
}
