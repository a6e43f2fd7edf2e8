/*
 * Validator for AbortCellExecution. It pulls in the shared ExperimentCellId component so that the
 * command must carry a usable cell id.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.Validators
{
    public class AbortCellExecutionValidator : CommandValidator<AbortCellExecution>
    {
        public AbortCellExecutionValidator()
        {
            // Include merges the component's rules into this validator, so the command fails when
            // ExperimentCellId is Guid.Empty.
            Include(new ExperimentCellId<AbortCellExecution>());
        }
    }
}
