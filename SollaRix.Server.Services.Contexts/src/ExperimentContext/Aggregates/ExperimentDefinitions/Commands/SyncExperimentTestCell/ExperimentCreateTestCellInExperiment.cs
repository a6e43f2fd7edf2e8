/*
 * Command to the experiment definition aggregate that creates a test cell in an experiment. It
 * carries the cell group the cell joins, its tag, the experiment cell and test cell ids, and the
 * weights of both electrodes, and each property is also exposed through its own single-value
 * interface.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell
{
    [BelongsToAggregate(typeof(ExperimentDefinitionAggregate))]
    public class ExperimentCreateTestCellInExperiment : CommandBase, ICellGroupId, ICellTag, IExperimentCellId, ITestCellId, IElectrode1Weight, IElectrode2Weight
    {
        public Guid CellGroupId { get; set; }
        public string CellTag { get; set; }
        public Guid ExperimentCellId { get; set; }
        public Guid TestCellId { get; set; }
        /// <summary>
        /// Both weights are decimal, so an unset weight reads as 0.
        /// </summary>
        public decimal Electrode1Weight { get; set; }
        public decimal Electrode2Weight { get; set; }
    }
}
