/*
 * Validates removal of test cells from an experiment cell group. It requires the experiment, a
 * group that exists in that experiment and a non-empty list of test cells. Each cell must belong
 * to the group and must have no script executions. Services, the experiment, the group and the
 * transaction come from the validation context data.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using SollaRix.Server.Domain.Experiments.Definition.Models;
using SollaRix.Server.Domain.Experiments.Execution.ExecutionControl;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SollaRix.Server.Domain.Experiments.Definition.Validators
{
    public class RemoveExperimentCellCommandValidator : ContextAbstractValidator<RemoveExperimentCellCommand, DynamicValidationContext>
    {
        public RemoveExperimentCellCommandValidator()
        {
            RuleFor(x => x.ExperimentId).NotNull().NotEmpty();
            RuleFor(x => x.ExperimentCellGroupId).NotNull().NotEmpty().CustomAsync(ExperimentValidationHelper.PerformGroupExistsInProvidedExperimentCheckAsync);

            RuleFor(x => x.TestCellIds).NotNull().NotEmpty();
            // Each test cell id runs through the group membership check and then the execution
            // check, in that order.
            RuleForEach(x => x.TestCellIds).NotNull().NotEmpty().CustomAsync(ExperimentValidationHelper.PerformTestCellIsInGroupAsync)
                .CustomAsync(MustNotHaveScriptExecutionExperimentAsync);
        }

        /// <summary>
        /// Fails when any execution matches this test cell, experiment and group, and names the
        /// cell by its tag. Executions are reloaded on each call, so this runs once per listed test
        /// cell.
        /// </summary>
        private async Task MustNotHaveScriptExecutionExperimentAsync(Guid testCellId, ValidationContext<RemoveExperimentCellCommand> context, CancellationToken cancellationToken)
        {
            var executionService = context.GetFromContextData<IExperimentScriptExecutionCrossDomainService>();
            var experiment = context.GetFromContextData<Experiment>();
            var cellGroup = context.GetFromContextData<CellGroup>();
            var transaction = context.GetFromContextData<Utils.Server.Database.SharedTransaction>();

            var executions = await executionService.LoadExecutionsAsync(new[] { experiment }, false, transaction)
                .ConfigureAwait(false);

            // All three ids must match, so an execution of the same cell in another group does not
            // block removal.
            var execution = executions.FirstOrDefault(i =>
                i.TestCellId == testCellId && i.ExperimentId == experiment.Id && i.ExperimentCellGroupId == cellGroup.Id);

            if (execution != null)
            {
                context.AddFailure(context.PropertyPath, $"The test cell {execution.CellTag} has script executions");
            }
        }
    }
}
