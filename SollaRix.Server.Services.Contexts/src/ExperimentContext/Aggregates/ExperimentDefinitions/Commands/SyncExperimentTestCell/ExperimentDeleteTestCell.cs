/*
 * Command to the experiment definition aggregate that deletes a test cell. It names both the test
 * cell and its cell group, so the pair can be read together through ITestCellId and ICellGroupId.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell
{
    [BelongsToAggregate(typeof(ExperimentDefinitionAggregate))]
    public class ExperimentDeleteTestCell : CommandBase, ITestCellId, ICellGroupId
    {
        public Guid TestCellId { get; set; }
        /// <summary>
        /// Unset ids read as Guid.Empty.
        /// </summary>
        public Guid CellGroupId { get; set; }
    }

}
