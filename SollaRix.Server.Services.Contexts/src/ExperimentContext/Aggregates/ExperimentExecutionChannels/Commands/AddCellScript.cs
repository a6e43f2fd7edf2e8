/*
 * Command attaching a script and its configuration, both nullable free text, to one experiment
 * cell for a composer. It carries no device or channel id, unlike most commands here, so the cell
 * and composer ids alone name the target.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

[BelongsToAggregate(typeof(ExperimentExecutionChannelAggregate))]
public class AddCellScript : CommandBase, IExperimentCellId, IComposerId
{
    public string? Configuration { get; set; }

    public string? Script { get; set; }

    /// <summary>
    /// Id of ExperimentCell
    /// </summary>
    public Guid ExperimentCellId { get; set; }

    /// <summary>
    /// Composer Id
    /// </summary>
    public Guid ComposerId { get; set; }
}
