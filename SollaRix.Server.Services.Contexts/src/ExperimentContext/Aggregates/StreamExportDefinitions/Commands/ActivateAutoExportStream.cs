/*
 * Command to turn on auto-export for a definition; it carries no fields of its own and is handled
 * by the aggregate's activation Process overload.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Commands
{
    [BelongsToAggregate(typeof(StreamExportDefinitionAggregate))]
    public class ActivateAutoExportStream
        : CommandBase
    {
    }
}
