/*
 * Carries a new channel name for one test cell to ExperimentDefinitionAggregate. The test cell id
 * selects the cell, and no channel id is sent, so the channel is the one already linked to that
 * cell.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.SyncExperimentTestCell;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell;

[BelongsToAggregate(typeof(ExperimentDefinitionAggregate), exposeAsEndpoint: false)]
public class ExperimentRenameTestCellChannel : CommandBase,
                                             ITestCellId,
                                             IChannelName
{
    public Guid TestCellId { get; set; }

    /// <summary>
    /// A non-nullable string without an initializer, so it stays null unless the sender sets it.
    /// </summary>
    public string ChannelName { get; set; }
}
