/*
 * Declares a validator for DeleteElectrodeCommand that adds no rules of its own in its
 * constructor.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.TestCells.Contract.Requests;

namespace SollaRix.Server.Domain.TestCells.TestCells.Validators;

public class DeleteElectrodeCommandValidator : ContextAbstractValidator<DeleteElectrodeCommand, DynamicValidationContext>
{
    public DeleteElectrodeCommandValidator()
    {
    }
}
