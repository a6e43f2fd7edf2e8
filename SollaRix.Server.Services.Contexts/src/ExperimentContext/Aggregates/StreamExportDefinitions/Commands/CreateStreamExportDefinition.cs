/*
 * Command that creates a stream export definition. It is the only command here marked
 * createIfNotFound, and the aggregate handles it in a constructor, not through a registered
 * processor.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Commands
{
    [BelongsToAggregate(typeof(StreamExportDefinitionAggregate), createIfNotFound: true)]
    public class CreateStreamExportDefinition
        : CommandBase, IExportName
    {
        public string ExportName { get; set; }
    }
}
