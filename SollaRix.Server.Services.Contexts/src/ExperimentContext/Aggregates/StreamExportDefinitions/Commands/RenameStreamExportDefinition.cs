/*
 * Command to rename a definition; the aggregate copies its ExportName onto the renamed event
 * without checking any snapshot flag.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Commands
{
    [BelongsToAggregate(typeof(StreamExportDefinitionAggregate))]
    public class RenameStreamExportDefinition
        : CommandBase, IExportName
    {
        public string ExportName { get; set; }
    }
}
