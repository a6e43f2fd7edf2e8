using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Commands;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate.Validators
{
    /// <summary>
    /// No rules, so an empty name can be stored by a rename.
    /// </summary>
    public class RenameExportValidator
        : CommandValidator<RenameStreamExportDefinition>
    {
        public RenameExportValidator()
        {
        }
    }
}
