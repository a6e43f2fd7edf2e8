/*
 * Validates a create-or-update test cell command in two parts. Every command gets a file-name
 * format check and an asynchronous uniqueness check on CellTag. When TestCellId is set, meaning an
 * existing cell is being edited, two more asynchronous rules run. They reject the edit if the cell
 * has a PAT button or is assigned to a controller channel. Each rule method recovers the whole
 * command from the validation context and delegates to TestCellValidationHelper, which reads the
 * repository and transaction from the context data.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Domain.TestCells.TestCells.CrossDomain;
using SollaRix.Server.Domain.TestCells.TestCells.Repositories;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;

namespace SollaRix.Server.Domain.TestCells.TestCells.Validators;

public class CreateOrUpdateTestCellValidator : ContextAbstractValidator<CreateOrUpdateTestCellCommand, DynamicValidationContext>
{
    public CreateOrUpdateTestCellValidator()
    {
        // The format check and the uniqueness lookup both apply to the same tag.
        RuleFor(x => x.CellTag)
            .IsFileNameConform()
            .CustomAsync(BeUniqueNameAsync);

        // A command without an id creates a new cell, so there is nothing stored to check for a
        // PAT button or a controller.
        When(command => command.TestCellId.HasValue, () =>
        {
            RuleFor(x => x.TestCellId)
                .CustomAsync(HasNoPatButtonAsync);
            
            RuleFor(x => x.TestCellId)
                .CustomAsync(HasNoControllerAssignmentAsync);
        });
    }

    private async Task BeUniqueNameAsync(string cellTag, ValidationContext<CreateOrUpdateTestCellCommand> context, CancellationToken cancellationToken)
    {
        // The handler needs TestCellId as well as the tag, so it fetches the whole command. If no
        // command ancestor is found, it throws instead of adding a validation failure.
        var command = context.GetAncestorWithValueType<CreateOrUpdateTestCellCommand>() ?? throw new ArgumentNullException($"{nameof(CreateOrUpdateTestCellCommand)} expected");
        await TestCellValidationHelper.BeUniqueNameHelperAsync(context, command.TestCellId, command.CellTag).ConfigureAwait(false);
    }

    private async Task HasNoPatButtonAsync(Guid? testCellId, ValidationContext<CreateOrUpdateTestCellCommand> context, CancellationToken cancellationToken)
    {
        var command = context.GetAncestorWithValueType<CreateOrUpdateTestCellCommand>() ?? throw new ArgumentNullException($"{nameof(CreateOrUpdateTestCellCommand)} expected");
        await TestCellValidationHelper.HasNoPatButtonAsync(context, command.TestCellId).ConfigureAwait(false);
    }

    private async Task HasNoControllerAssignmentAsync(Guid? testCellId, ValidationContext<CreateOrUpdateTestCellCommand> context, CancellationToken cancellationToken)
    {
        var command = context.GetAncestorWithValueType<CreateOrUpdateTestCellCommand>() ?? throw new ArgumentNullException($"{nameof(CreateOrUpdateTestCellCommand)} expected");
        await TestCellValidationHelper.HasNoControllerAssignmentAsync(context, command.TestCellId).ConfigureAwait(false);
    }
}
