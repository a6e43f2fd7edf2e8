/*
 * Command to turn off auto-export; it has no payload and is rejected unless a template exists and
 * auto-export is active.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Commands
{
    [BelongsToAggregate(typeof(StreamExportDefinitionAggregate))]
    public class DeactivateAutoExportStream
        : CommandBase
    {
    }
}
