/*
 * Validator for changing the export destination, built from two shared components: one for the
 * path template and one for the serialisation. Both are typed to ChangeExportDestinationTemplate,
 * which implements IExportPath and IExportSerialization.
 */
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Commands;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate.Validators
{
    public class ChangeExportDestinationValidator 
        : CommandValidator<ChangeExportDestinationTemplate>
    {
        public ChangeExportDestinationValidator()
        {
            Include( new ExportPathTemplate<ChangeExportDestinationTemplate>());
            Include( new ExportSerialization<ChangeExportDestinationTemplate>());
        }
    }
}
