/*
 * Command that sets a definition's destination template and serialisation. The template stays a
 * string here; the aggregate turns it into a Uri, and a null serialisation becomes the enum's zero
 * value there.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.StreamExportDefinitions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Commands
{
    [BelongsToAggregate(typeof(StreamExportDefinitionAggregate))]
    public class ChangeExportDestinationTemplate
        : CommandBase, IExportPath, IExportSerialization
    {
        public string DestinationTemplate { get; set; }

        public ExportSerialisationEnum? ExportSerialisation { get; set; }
    }
}
