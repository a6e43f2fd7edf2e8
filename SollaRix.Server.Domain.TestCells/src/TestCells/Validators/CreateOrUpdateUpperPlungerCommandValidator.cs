/*
 * Declares a validator for CreateOrUpdateUpperPlungerCommand that adds no rules of its own in its
 * constructor.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.TestCells.Contract.Requests;

namespace SollaRix.Server.Domain.TestCells.TestCells.Validators;

public class CreateOrUpdateUpperPlungerCommandValidator : ContextAbstractValidator<CreateOrUpdateUpperPlungerCommand, DynamicValidationContext>
{
    public CreateOrUpdateUpperPlungerCommandValidator()
    {
    }
}
