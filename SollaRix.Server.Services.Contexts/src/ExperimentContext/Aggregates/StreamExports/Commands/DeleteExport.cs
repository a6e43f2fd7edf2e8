/*
 * Carries no data. Deleting a running export also adds a stop request before the delete event.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Commands
{
    [BelongsToAggregate(typeof(StreamExportAggregate), false)]
    public class DeleteExport : CommandBase
    {
        
    }
}
