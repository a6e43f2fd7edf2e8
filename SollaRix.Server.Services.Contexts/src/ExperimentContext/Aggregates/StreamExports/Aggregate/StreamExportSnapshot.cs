/*
 * Holds the flags that StreamExportAggregate's hydrators set and its processors read when deciding
 * whether a command adds events. Snapshots are enabled, with 20 returned as the event count before
 * one is taken.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Aggregate
{
    public class StreamExportSnapshot : SnapshotBase
    {
        public override bool AllowSnapshots => true;
        public override int NumberOfEventsBeforeSnapshot => 20;
        public bool IsStarted { get; set; }
        public bool IsStartRequested { get; set; }
        public bool IsStopRequested { get; set; }
        public bool IsExportComplete { get; set; }
        public bool IsMeasurementExport { get; set; }
        public bool IsLogExport{ get; set; }
        public bool IsDeleted { get; set; }
    }
}
