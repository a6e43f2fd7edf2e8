/*
 * Asks an export to start. StartMeasurementVersionNumber is copied onto the start-request event;
 * autostart sets that value to 0 instead.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Commands
{
    [BelongsToAggregate(typeof(StreamExportAggregate), false)]
    public class RequestStartExport : CommandBase
    {
        public long StartMeasurementVersionNumber { get; set; }
    }
}
