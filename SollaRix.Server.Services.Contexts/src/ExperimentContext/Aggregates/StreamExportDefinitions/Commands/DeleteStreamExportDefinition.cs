/*
 * Command to delete a definition; it has no payload and gets Export-3 if the definition is already
 * deleted.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Commands
{
    [BelongsToAggregate(typeof(StreamExportDefinitionAggregate))]
    public class DeleteStreamExportDefinition
        : CommandBase
    {
    }
}
