/*
 * Validates a request to delete one or more experiments. The id array must be present and
 * non-empty, and none of the listed experiments may have a script execution that is still running.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Definition.Validators
{
    public class DeleteExperimentCommandValidator : ContextAbstractValidator<DeleteExperimentCommand, DynamicValidationContext>
    {
        public DeleteExperimentCommandValidator()
        {
            RuleFor(x => x.ExperimentIds)
                .NotNull()
                .NotEmpty()
                .CustomAsync(MustNotHaveScriptExecutionExperimentAsync);
        }

        private Task MustNotHaveScriptExecutionExperimentAsync(Guid[] experimentIds, ValidationContext<DeleteExperimentCommand> context, CancellationToken cancellationToken)
        {
            // Only the active executions returned by the service are inspected. One counts as
            // running when it has a Patch whose State is not finished, so an execution with a null
            // Patch never blocks deletion. For ids {A, B}, a single unfinished execution for B is
            // enough to fail the whole command.
            var hasActiveExperiments =
                context
                    .GetFromContextData<Execution.ExecutionControl.IExperimentScriptExecutionCrossDomainService>()
                    .GetActiveExecutions()
                    .Where(i => i.Patch != null && !i.Patch.State.IsFinished())
                    .Any(i => experimentIds.Contains(i.Info.ExperimentId));

            if (hasActiveExperiments)
            {
                context.AddFailure( context.PropertyPath, "Experiment(s) has active scripts");
            }

            return Task.CompletedTask;
        }
    }
}
