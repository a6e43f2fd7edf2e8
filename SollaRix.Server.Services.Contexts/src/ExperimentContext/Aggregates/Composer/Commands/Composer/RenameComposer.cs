/*
 * Command carrying a new name for a composer.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Composer.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;

[BelongsToAggregate(typeof(ComposerAggregate))]
public class RenameComposer : CommandBase, IComposerName
{
    /// <summary>
    /// Implements IComposerName from the validator components namespace, so name checks written
    /// against that interface read this value.
    /// </summary>
    public string Name { get; set; }
}
