/*
 * Declares a validator for DeleteInsulationSleeveCommand that adds no rules of its own in its
 * constructor.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.TestCells.Contract.Requests;

namespace SollaRix.Server.Domain.TestCells.TestCells.Validators;

public class DeleteInsulationSleeveCommandValidator : ContextAbstractValidator<DeleteInsulationSleeveCommand, DynamicValidationContext>
{
    public DeleteInsulationSleeveCommandValidator()
    {
    }
}
