/*
 * Validator for the activate command that adds no rules in its constructor; the template and
 * already-active checks are done by the aggregate's Process method.
 */
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Commands;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate.Validators
{
    public class ActivateAutoExportMeasurementsValidator
        : CommandValidator<ActivateAutoExportStream>
    {
        public ActivateAutoExportMeasurementsValidator()
        {
        }
    }
}
