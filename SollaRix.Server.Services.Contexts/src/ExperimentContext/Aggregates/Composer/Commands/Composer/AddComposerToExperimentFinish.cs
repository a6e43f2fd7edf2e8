/*
 * Command tagged for the composer aggregate, with no logic, adding one experiment id to what
 * CommandBase holds.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;

[BelongsToAggregate(typeof(ComposerAggregate))]
public class AddComposerToExperimentFinish : CommandBase
{
    /// <summary>
    /// Init-only, so it is fixed once the command is built.
    /// </summary>
    public Guid ExperimentId { get; init; }
}
