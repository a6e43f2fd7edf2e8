/*
 * Confirms that an export has started. It carries no data and is ignored if the export is already
 * running.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Commands
{
    [BelongsToAggregate(typeof(StreamExportAggregate), false)]
    public class SetStartExport : CommandBase
    {
        
    }
}
