/*
 * Names one test cell and carries an inserted state to ExperimentDefinitionAggregate. It has no
 * device, channel or cell group ids, unlike the insert command that shares its enum.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell;

[BelongsToAggregate(typeof(ExperimentDefinitionAggregate), exposeAsEndpoint: false)]
public class ExperimentRemoveTestCell : CommandBase,
                                        ITestCellId
{
    public Guid TestCellId { get; set; }

    /// <summary>
    /// The same enum type as in ExperimentInsertTestCell. Left unset, it carries the zero value.
    /// </summary>
    public InsertedStateEnum InsertedStateEnum { get; set; }
}
