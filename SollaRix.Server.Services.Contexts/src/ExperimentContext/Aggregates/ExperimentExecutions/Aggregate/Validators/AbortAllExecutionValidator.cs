/*
 * Validator for AbortAllExecution that adds no rules of its own, so only what CommandValidator
 * applies is checked.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.Validators
{
    public class AbortAllExecutionValidator : CommandValidator<AbortAllExecution>
    {
        public AbortAllExecutionValidator()
        {
            //no validation required, all good
        }
    }
}
