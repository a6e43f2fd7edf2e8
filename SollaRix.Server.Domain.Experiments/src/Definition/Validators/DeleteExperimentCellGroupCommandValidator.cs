/*
 * Validates a request to delete a cell group from an experiment. Both ids must be set, the group
 * must belong to the experiment, and no script execution may be recorded for that group. Both
 * custom checks read the Experiment from the validation context data instead of loading it, so the
 * caller must place it there before validating. The execution check also takes the script
 * execution service and the SharedTransaction from that data.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using SollaRix.Server.Domain.Experiments.Definition.Models;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Definition.Validators
{
    public class DeleteExperimentCellGroupCommandValidator : ContextAbstractValidator<DeleteExperimentCellGroupCommand, DynamicValidationContext>
    {
        public DeleteExperimentCellGroupCommandValidator()
        {
            RuleFor(x => x.ExperimentId).NotNull().NotEmpty();

            RuleFor(x => x.ExperimentCellGroupId)
              .NotNull()
              .NotEmpty()
              .CustomAsync(MustExistInExperimentAsync)
              .CustomAsync(MustNotHaveScriptExecutionExperimentAsync);
        }

        /// <summary>
        /// Adds a failure on the group id when no group of the context experiment has that id. An
        /// experiment with no groups therefore always fails this check.
        /// </summary>
        private Task MustExistInExperimentAsync(Guid cellGroupId, ValidationContext<DeleteExperimentCellGroupCommand> context, CancellationToken cancellationToken)
        {
            var experiment = context.GetFromContextData<Experiment>();

            if (experiment.Groups.All(i => i.Id != cellGroupId))
            {
                context.AddFailure(context.PropertyPath, $"The provided cell group id {cellGroupId} does not exists in the experiment {experiment.Id}.");
            }

            return Task.CompletedTask;
        }

        private async Task MustNotHaveScriptExecutionExperimentAsync(Guid cellGroupId, ValidationContext<DeleteExperimentCellGroupCommand> context, CancellationToken cancellationToken)
        {
            var experiment = context.GetFromContextData<Experiment>();
            // The group is used only for the message. It is null when the id is not among the
            // groups, and the message then shows an empty name.
            var group = experiment.Groups.FirstOrDefault(i => i.Id == cellGroupId);
            var sharedTransaction = context.GetFromContextData<Utils.Server.Database.SharedTransaction>();
            var scriptExecutionCrossDomainService = context.GetFromContextData<Execution.ExecutionControl.IExperimentScriptExecutionCrossDomainService>();

            // Loads the executions for this single experiment within the shared transaction and
            // matches on both the experiment id and the cell group id. Executions of other groups
            // in the same experiment do not block the delete.
            var hasExperimentScriptExecution =
                (await scriptExecutionCrossDomainService
                    .LoadExecutionsAsync(new[] { experiment }, false, sharedTransaction)
                    .ConfigureAwait(false))
                .Any(i => i.ExperimentId == experiment.Id && i.ExperimentCellGroupId == cellGroupId);

            if (hasExperimentScriptExecution)
            {
                context.AddFailure(context.PropertyPath, $"The cell group {group?.Name} in the experiment {experiment.Name} has executed scripts");
            }
        }
    }
}
