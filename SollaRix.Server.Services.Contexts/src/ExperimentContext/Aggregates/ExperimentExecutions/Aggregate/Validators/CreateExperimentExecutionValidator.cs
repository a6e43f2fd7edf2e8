/*
 * Validator for CreateExperimentExecution that refuses a command without cell groups.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.Validators
{
    public class CreateExperimentExecutionValidator : CommandValidator<CreateExperimentExecution>
    {
        public CreateExperimentExecutionValidator()
        {
            // NotEmpty fails on a null or zero-length CellGroups. Individual groups are not
            // validated here.
            RuleFor(item => item.CellGroups).NotEmpty().BuildWithError();
        }
    }
}
