/*
 * Validator for ChangeCellPercentage. It reuses the ExperimentCellId component and leaves the
 * percentage value unchecked here.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.Validators
{
    public class ChangeCellPercentageValidator : CommandValidator<ChangeCellPercentage>
    {
        public ChangeCellPercentageValidator()
        {
            // The included component rejects a Guid.Empty cell id. Nothing in this validator
            // restricts the percentage.
            Include(new ExperimentCellId<ChangeCellPercentage>());
        }
    }
}
