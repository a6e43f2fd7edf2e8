/*
 * Checks a command that changes the compositions of the cells in one group. The group id must
 * belong to the Experiment taken from the validation context data. The submitted TestCells must
 * name exactly the test cell ids the group holds. Both custom checks run synchronously and return
 * completed tasks.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Common.Contract;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using SollaRix.Server.Domain.Experiments.Definition.Models;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;
using System.Linq;

namespace SollaRix.Server.Domain.Experiments.Definition.Validators;

public class ChangeExperimentCellsCommandValidator
    : ContextAbstractValidator<ChangeExperimentCellsCompositionCommand, DynamicValidationContext>
{
    public ChangeExperimentCellsCommandValidator()
    {
        RuleFor(i => i.ExperimentId)
            .NotNull()
            .NotEmpty();

        RuleFor(i => i.ExperimentCellGroupId)
            .NotNull()
            .NotEmpty()
            .CustomAsync(MustExistInExperimentAsync)
            ;

        RuleFor(i => i.TestCells)
            .NotEmpty()
            .CustomAsync(TestCellsMustExistInCellGroupAsync)
            ;
    }

    private Task MustExistInExperimentAsync<T>(
        Guid? cellGroupId,
        ValidationContext<T> context,
        CancellationToken cancellationToken)
    {
        var experiment = context.GetFromContextData<Experiment>();

        // All returns true on an empty Groups collection, so an experiment without groups always
        // fails this check.
        if (experiment.Groups.All(i => i.Id != cellGroupId))
        {
            context.AddFailure(
                context.PropertyPath,
                $"The provided cell group id {cellGroupId} does not exists in the experiment {experiment.Id}.");
        }

        return Task.CompletedTask;
    }

    private Task TestCellsMustExistInCellGroupAsync<T>(
        ChangeExperimentCellsCommandTestCellDto[] testCells,
        ValidationContext<T> context,
        CancellationToken cancellationToken)
    {
        // The method is generic over T, so it reads the group id from the command and does nothing
        // for any other instance type.
        if (context.InstanceToValidate is not ChangeExperimentCellsCompositionCommand command)
        {
            return Task.CompletedTask;
        }

        var experiment = context.GetFromContextData<Experiment>();
        var cellGroup = experiment.Groups.FirstOrDefault(g => g.Id == command.ExperimentCellGroupId);

        // A group that cannot be found is already reported by the group id rule, so this check
        // stays silent then.
        if (cellGroup is not null && testCells is not null)
        {
            // Both id lists are sorted before SequenceEqual, which ignores order but counts
            // duplicates. For group {A,B}, the list {B,A} passes, while {A} and {A,A,B} fail.
            var processedCellIds = cellGroup
                .Cells
                .Select(c => c.TestCellId)
                .OrderBy(x => x)
                .ToArray();

            var providedCellIds = testCells
                .Select(t => t.TestCellId)
                .OrderBy(x => x)
                .ToArray();

            if (processedCellIds.SequenceEqual(providedCellIds) == false)
            {
                context.AddFailure(
                    context.PropertyPath,
                    $"The provided test cells do not match the test cells in the cell group {experiment.Name}/{cellGroup.Name}");
            }
        }

        return Task.CompletedTask;
    }
}
