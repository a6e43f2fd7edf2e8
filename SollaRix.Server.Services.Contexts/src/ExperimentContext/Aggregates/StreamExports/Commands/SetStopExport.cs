/*
 * Confirms that a running export has stopped. IsExportComplete and StopMessage are copied onto the
 * stopped event, and the snapshot records IsExportComplete.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Commands
{
    [BelongsToAggregate(typeof(StreamExportAggregate), false)]
    public class SetStopExport : CommandBase
    {
        public bool IsExportComplete { get; set; }
        public string StopMessage { get; set; }
    }
}
