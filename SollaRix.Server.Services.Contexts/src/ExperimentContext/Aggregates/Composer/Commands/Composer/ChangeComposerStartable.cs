/*
 * Command setting whether a composer is startable, along with the experiment and cell group ids it
 * concerns.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;

[BelongsToAggregate(typeof(ComposerAggregate))]
public class ChangeComposerStartable : CommandBase
{
    /// <summary>
    /// The two flags can be changed after construction, while the three ids are init-only and fixed
    /// once built.
    /// </summary>
    public bool IsStartable { get; set; }
    public bool IsExperimentComposer { get; set; }
    public Guid ExperimentId { get; init; }
    public Guid CellGroupId { get; init; }
}
