/*
 * Asks a running export to stop. A blank StopMessage becomes "User requested", and IsComplete is
 * copied onto the stop-request event.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Commands
{
    [BelongsToAggregate(typeof(StreamExportAggregate), false)]
    public class RequestStopExport : CommandBase
    {
        public bool IsComplete { get; set; }
        public string StopMessage { get; set; }
    }
}
