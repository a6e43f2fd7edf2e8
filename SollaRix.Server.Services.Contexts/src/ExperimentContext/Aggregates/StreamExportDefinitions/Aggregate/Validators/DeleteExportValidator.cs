/*
 * Validator for deletion that adds no rules; rejecting a repeated delete is done by the aggregate
 * through the IsDeleted flag.
 */
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Commands;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate.Validators
{
    public class DeleteExportValidator
        : CommandValidator<DeleteStreamExportDefinition>
    {
        public DeleteExportValidator()
        {
        }
    }
}
