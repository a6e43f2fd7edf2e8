/*
 * Validates the command that renames a stream export definition by applying the shared export-name
 * rule component to it, so renames are held to that same name rule.
 */
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Commands;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate.Validators
{
    /// <summary>
    /// A rename takes the same name rule as creation.
    /// </summary>
    public class RenameExportValidator
        : CommandValidator<RenameStreamExportDefinition>
    {
        /// <summary>
        /// The validator's rules are set up here in the constructor rather than at validation time.
        /// </summary>
        public RenameExportValidator()
        {
            // The name component is closed over the rename command type, so its check applies to
            // this command.
            Include( new ExportName<RenameStreamExportDefinition>());
        }
    }
}
