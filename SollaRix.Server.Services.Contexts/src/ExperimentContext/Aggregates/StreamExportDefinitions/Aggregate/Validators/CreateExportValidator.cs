/*
 * Validator for creating a stream export definition; its only rules come from the shared
 * ExportName component, which is typed to CreateStreamExportDefinition, a command that implements
 * IExportName.
 */
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Commands;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate.Validators
{
    public class CreateExportValidator
        : CommandValidator<CreateStreamExportDefinition>
    {
        public CreateExportValidator()
        {
            Include( new ExportName<CreateStreamExportDefinition>());
        }
    }
}
