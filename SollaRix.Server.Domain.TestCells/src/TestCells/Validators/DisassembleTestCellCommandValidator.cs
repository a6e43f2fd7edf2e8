/*
 * Declares a validator for DisassembleTestCellCommand that adds no rules of its own in its
 * constructor.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.TestCells.Contract.Requests;

namespace SollaRix.Server.Domain.TestCells.TestCells.Validators;

public class DisassembleTestCellCommandValidator : ContextAbstractValidator<DisassembleTestCellCommand, DynamicValidationContext>
{
    public DisassembleTestCellCommandValidator()
    {
    }
}
