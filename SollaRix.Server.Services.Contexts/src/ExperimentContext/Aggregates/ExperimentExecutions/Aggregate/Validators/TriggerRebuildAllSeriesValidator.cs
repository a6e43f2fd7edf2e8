/*
 * Validator for TriggerRebuildAllSeries that adds no rules beyond those of CommandValidator.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.Validators
{
    public class TriggerRebuildAllSeriesValidator : CommandValidator<TriggerRebuildAllSeries>
    {
        public TriggerRebuildAllSeriesValidator()
        {
        }
    }
}
