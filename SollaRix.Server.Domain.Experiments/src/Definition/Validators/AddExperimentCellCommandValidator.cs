/*
 * Checks a command that adds a test cell to an experiment's cell group. The id rules require
 * non-empty values and then chain async checks from ExperimentValidationHelper. A separate rule
 * compares the new cell with the group's leading cell. That check takes the transaction, the group
 * and the cross-domain service from the validation context data, loads the new cell and the
 * group's cells within that transaction, and reports type or composition mismatches as failures.
 * Inconsistent stored data throws instead of being reported.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using SollaRix.Server.Domain.Experiments.Definition.Cross;
using SollaRix.Server.Domain.Experiments.Definition.Extensions;
using SollaRix.Server.Domain.Experiments.Definition.Models;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;
using FluentValidation.Validators;

namespace SollaRix.Server.Domain.Experiments.Definition.Validators;

public class AddExperimentCellCommandValidator
    : ContextAbstractValidator<AddExperimentCellCommand, DynamicValidationContext>
{
    public AddExperimentCellCommandValidator()
    {
        RuleFor(x => x.ExperimentId)
            .NotNull()
            .NotEmpty();

        RuleFor(x => x.ExperimentCellGroupId)
            .NotNull()
            .NotEmpty()
            .CustomAsync(ExperimentValidationHelper.PerformGroupExistsInProvidedExperimentCheckAsync);

        RuleFor(x => x.TestCellId)
            .NotNull()
            .NotEmpty()
            .CustomAsync(ExperimentValidationHelper.PerformIsTestCellAlreadyAddedAsync)
            .CustomAsync(ExperimentValidationHelper.PerformTestCellMustNotBeInOtherActiveExperimentsAsync)
            .CustomAsync(ExperimentValidationHelper.PerformTestCellMustNotBeReservedToOtherExperimentAsync);

        // The compatibility check sits in its own rule on TestCellId, and its empty-id guard
        // covers the case where it runs after NotEmpty has already failed.
        RuleFor(x => x.TestCellId)
            .CustomAsync(PerformTestCellMustBeCompatibleToCellGroupAsync);
    }

    /// <summary>
    /// A new test cell to be added in the experiment group must have compatible composition with the leading cell of the group
    /// </summary>
    public static async Task PerformTestCellMustBeCompatibleToCellGroupAsync(
        Guid testCellId,
        ValidationContext<AddExperimentCellCommand> context,
        CancellationToken _)
    {
        // Both entity loads below pass this transaction, so they read the same transactional
        // state.
        var transaction = context.GetFromContextData<SharedTransaction>();
        var group = context.GetFromContextData<CellGroup>();
        var request = context.InstanceToValidate;


        var experimentTestCellService = context.GetFromContextData<IExperimentTestCellCrossDomainService>();

        // an empty id is already reported by the NotEmpty rule
        if (testCellId == Guid.Empty)
        {
            return;
        }

        // the group has no cell
        if (!group.Cells.Any())
        {
            // With no cells there is no leading cell to compare against, so any existing test cell
            // is accepted.
            return;
        }

        var newTestCell = await experimentTestCellService
            .LoadEntitiesByIdsAsync([testCellId], transaction)
            .ConfigureAwait(false);
        // Throws if more than one entity comes back for the requested id.
        var singleNewTestCell = newTestCell.SingleOrDefault();
        // An unknown id becomes a validation failure, and the remaining checks are skipped because
        // they need the loaded cell.
        if (singleNewTestCell is null)
        {
            context.AddFailure(
                context.PropertyPath,
                $"The test cell {testCellId} does not exist");

            return;
        }

        // Loads every cell already in the group by its TestCellId so that the leading cell can be
        // picked from them.
        var testCells = await experimentTestCellService
            .LoadEntitiesByIdsAsync(
                group.Cells.Select(i => i.TestCellId).ToArray(),
                transaction)
            .ConfigureAwait(false);

        // Fewer loaded entities than group entries, for example three group cells where only two
        // load, means stored data is inconsistent, so this throws rather than adding a failure.
        if (group.Cells.Length != testCells.Length)
        {
            throw new Exception("Expected cells count missmatch");
        }

        // The leading cell is picked by GetLeadingCell from the loaded cells, not from the group's
        // own cell list.
        var existingLeadingCell = testCells.GetLeadingCell();

        // the leading cell must have a composition
        if (existingLeadingCell.CellBuild == null)
        {
            throw new Exception("Leading test cell in a group must have an composition");
        }

        // type of the items of the group must match
        if (existingLeadingCell.TestCellPatCellType != singleNewTestCell.TestCellPatCellType)
        {
            // A type mismatch returns early, so compositions are compared only between cells of
            // the same type.
            context.AddFailure(
                context.PropertyPath,
                $"The type {singleNewTestCell.TestCellPatCellType} is not compatible with {existingLeadingCell.TestCellPatCellType}");

            return;
        }

        // the compositions are compared only when no cell gets disassembled
        if (singleNewTestCell.CellBuild is { State: ExperimentCellBuildStateEnum.Empty } && request != null && request is { DisassembleNew: false, DisassembleExisting: false })
        {
            // Fields whose definition group is "Cell" are skipped. Only the leading cell's fields
            // are walked, so extra fields on the new cell are never checked.
            var fied = existingLeadingCell.CellBuild.Fields.Where(i => i.Definition.Group != "Cell");
            foreach (var fieldFromLeadingCell in fied)
            {
                // find the same field in the asked test cell
                var fieldFromNewTestCell = singleNewTestCell.CellBuild.Fields.FirstOrDefault(
                    i => i.Definition.Key == fieldFromLeadingCell.Definition.Key);

                // Each missing or differing field adds its own failure, so one request can report
                // several fields.
                CheckField(context, fieldFromNewTestCell, singleNewTestCell, fieldFromLeadingCell, existingLeadingCell);
            }
        }
    }

    /// <summary>
    /// Reports a failure when the new cell lacks the field, matched by definition key. Otherwise it
    /// reports one when IsSameValue says the values differ.
    /// </summary>
    private static void CheckField(
        ValidationContext<AddExperimentCellCommand> context,
        IDynamicField? fieldFromNewTestCell,
        ExperimentTestCell newTestCell,
        IDynamicField fieldFromLeadingCell,
        ExperimentTestCell leadingCell)
    {
        // it must have the same field
        if (fieldFromNewTestCell == null)
        {
            context.AddFailure(
                context.PropertyPath,
                $"The composition of {newTestCell.Tag} does not have {fieldFromLeadingCell.Definition.Name}");

            return;
        }

        // it must be the same valeue
        if (fieldFromLeadingCell.IsSameValue(fieldFromNewTestCell) == false)
        {
            context.AddFailure(
                context.PropertyPath,
                $"The field {fieldFromLeadingCell.Definition.Name} of {newTestCell.Tag} has different value as {leadingCell.Tag}");
        }
    }
}
