/*
 * Validates a request to free test cells early from one cell group of an experiment. The ids are
 * checked first. Then each listed test cell is checked in turn: it must belong to the group, it
 * must have no active script execution for this experiment and group, it must not be freed
 * already, and its build must be assembled. The per-cell checks read the experiment, cell group,
 * cross-domain services and shared transaction from the validation context data, so the caller has
 * to place them there before validation runs.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using SollaRix.Server.Domain.Experiments.Definition.Cross;
using SollaRix.Server.Domain.Experiments.Definition.Models;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Definition.Validators
{
    public class FreeExperimentCellEarlyCommandValidator : ContextAbstractValidator<FreeExperimentCellEarlyCommand, DynamicValidationContext>
    {
        public FreeExperimentCellEarlyCommandValidator()
        {
            RuleFor(x => x.ExperimentId)
                .NotNull()
                .NotEmpty();

            RuleFor(x => x.ExperimentCellGroupId)
                .NotNull()
                .NotEmpty()
                .CustomAsync(ExperimentValidationHelper.PerformGroupExistsInProvidedExperimentCheckAsync);

            RuleFor(x => x.TestCellIds)
                .NotNull()
                .NotEmpty();

            // Each id in the list gets all three custom checks in the order chained here, and
            // failures from them accumulate on that element's property path.
            RuleForEach(x => x.TestCellIds)
                .NotNull()
                .NotEmpty()
                .CustomAsync(ExperimentValidationHelper.PerformTestCellIsInGroupAsync)
                .CustomAsync(MustNotHaveScriptExecutionExperimentAsync)
                .CustomAsync(MustBeAssembledAsync);
        }

        private Task MustNotHaveScriptExecutionExperimentAsync(
            Guid testCellId,
            ValidationContext<FreeExperimentCellEarlyCommand> context,
            CancellationToken cancellationToken)
        {
            var executionService = context.GetFromContextData<Execution.ExecutionControl.IExperimentScriptExecutionCrossDomainService>();
            var experiment = context.GetFromContextData<Experiment>();
            var cellGroup = context.GetFromContextData<CellGroup>();

            // Takes the first active execution whose patch names this test cell in this same
            // experiment and cell group; an execution for the same cell in another group does not
            // match. The property pattern checks Patch again so that CellTag can be read in the
            // message.
            if (executionService
                    .GetActiveExecutions()
                    .FirstOrDefault(i => i.Patch?.TestCellId == testCellId
                                         && i.Patch.ExperimentId == experiment.Id
                                         && i.Patch.CellGroupId == cellGroup.Id)
                is { Patch: not null } execConflict)
            {
                context.AddFailure(context.PropertyPath,
                    $"The test cell {execConflict.Patch.CellTag} has active script executions");
            }

            // The check does no awaiting and ends with a completed task only so that it fits the
            // CustomAsync signature.
            return Task.CompletedTask;
        }

        private async Task MustBeAssembledAsync(
            Guid testCellId,
            ValidationContext<FreeExperimentCellEarlyCommand> context,
            CancellationToken cancellationToken)
        {
            var command = context.InstanceToValidate;
            var experiment = context.GetFromContextData<Experiment>();
            var transaction = context.GetFromContextData<Utils.Server.Database.SharedTransaction>();
            var testCellService = context.GetFromContextData<IExperimentTestCellCrossDomainService>();

            // Test cell must exist
            if (experiment.Groups.Where(i => i.Id == command.ExperimentCellGroupId).SelectMany(i => i.Cells)
                    .FirstOrDefault(i => i.TestCellId == testCellId) is not { } entity)
            {
                // A cell missing from the group throws instead of adding a failure, so validation
                // ends with an exception rather than a message.
                throw new Exception($"Test Cell with id {testCellId} was not found in experiment {experiment.Name}");
            }

            // Test cell not free already
            if (entity.FreedEarly)
            {
                // This adds a failure without returning, so an already freed cell still goes on to
                // the assembly check and may report two messages.
                context.AddFailure(context.PropertyPath, $"The test cell {entity.TestCellTag} is free from experiment");
            }

            // Test cell must be assembled
            var cellBuilds = await testCellService
                .LoadEntitiesByIdsAsync(new[] { testCellId }, transaction).ConfigureAwait(false);

            cellBuilds.FirstOrDefault().ThrowNotFoundForIdIfNull(testCellId);

            // A loaded cell with no CellBuild counts as not assembled, because its null state is
            // not equal to Assembled.
            if (cellBuilds.FirstOrDefault() is { } result
                && result.CellBuild?.State != ExperimentCellBuildStateEnum.Assembled)
            {
                context.AddFailure(context.PropertyPath, $"The test cell {result.Tag} must be assembled to free early");
            }
        }
    }
}
