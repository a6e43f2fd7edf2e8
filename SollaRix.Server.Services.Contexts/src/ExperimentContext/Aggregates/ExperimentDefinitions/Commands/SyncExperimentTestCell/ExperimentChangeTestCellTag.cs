/*
 * Command to the experiment definition aggregate that sets the tag of one test cell, identified by
 * TestCellId. ITestCellId and ICellTag let code written against those contracts read both values.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell
{
    [BelongsToAggregate(typeof(ExperimentDefinitionAggregate))]
    public class ExperimentChangeTestCellTag : CommandBase, ITestCellId, ICellTag
    {
        public Guid TestCellId { get; set; }
        /// <summary>
        /// It has no initializer, so it stays null until a sender sets it.
        /// </summary>
        public string CellTag { get; set; }
    }
}
