/*
 * Holds the three flags the stream export definition aggregate checks before accepting a command,
 * all false for a new definition, and opts into snapshots with a threshold of 20 events.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate
{
    public class StreamExportDefinitionSnapshot
        : SnapshotBase
    {
        public override bool AllowSnapshots => true;

        public override int NumberOfEventsBeforeSnapshot => 20;
        
        public bool IsDeleted { get; set; } = false;

        public bool TemplateAvailable { get; set; } = false;

        public bool AutoExportMeasurementsActivated { get; set; } = false;
    }
}
