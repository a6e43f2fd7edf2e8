/*
 * Snapshot state for an experiment execution: the simple state, the experiment name, the
 * percentage, the cell groups and the error count.
 */
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate
{
    public class ExperimentExecutionSnapshot : Server.Contract.Infrastructure.Commands.SnapshotBase
    {
        public override bool AllowSnapshots => true;
        /// <summary>
        /// With snapshots allowed, this sets the number of events, 20, that the base class uses as
        /// the snapshot interval.
        /// </summary>
        public override int NumberOfEventsBeforeSnapshot => 20;
        public ExperimentExecutionSimpleState State { get; set; }
        public string ExperimentName { get; set; }
        public decimal Percentage { get; set; }
        /// <summary>
        /// It starts as an empty list, so a fresh snapshot has no cell groups rather than null.
        /// </summary>
        public IList<CellGroupEntity> CellGroups { get; set; } = new List<CellGroupEntity>();
        public long NumberOfErrors { get; set; }
    }
}
