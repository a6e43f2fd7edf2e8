/*
 * Command that asks the experiment definition aggregate to move a test cell to a new state. It
 * also carries which transitions are acceptable. BelongsToAggregate names the aggregate type that
 * owns the command, and each property is exposed through its own interface.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.SyncExperimentTestCell;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell
{
    [BelongsToAggregate(typeof(ExperimentDefinitionAggregate))]
    public class ExperimentChangeTestCellState : CommandBase , ITestCellId, ITestCellState, IAcceptableTransitions
    {
        public AcceptableTestCellTransitionsEnum AcceptableTestCellTransitionsEnum { get; set; }
        public TestCellStateEnum TestCellStateEnum { get; set; }
        /// <summary>
        /// Left unset, this reads as Guid.Empty.
        /// </summary>
        public Guid TestCellId { get; set; }
    }
}
