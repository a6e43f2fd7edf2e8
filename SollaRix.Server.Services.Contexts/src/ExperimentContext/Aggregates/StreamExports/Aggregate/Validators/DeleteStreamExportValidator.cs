/*
 * Validator for the DeleteExport command that adds no rules in its constructor, so only what the
 * CommandValidator base defines applies.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Aggregate.Validators
{
    public class DeleteStreamExportValidator
        : CommandValidator<DeleteExport>
    {
        public DeleteStreamExportValidator()
        {
        }
    }
}
