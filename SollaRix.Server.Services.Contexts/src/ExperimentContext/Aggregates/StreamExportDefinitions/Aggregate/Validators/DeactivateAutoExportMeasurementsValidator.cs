/*
 * Validator for the deactivate command that adds no rules of its own; the template and
 * already-inactive checks are done in the aggregate.
 */
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Commands;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate.Validators
{
    public class DeactivateAutoExportMeasurementsValidator
        : CommandValidator<DeactivateAutoExportStream>
    {
        public DeactivateAutoExportMeasurementsValidator()
        {
        }
    }
}
