/*
 * Declares a validator for CreateOrUpdateSealingRingCommand that adds no rules of its own in its
 * constructor.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.TestCells.Contract.Requests;

namespace SollaRix.Server.Domain.TestCells.TestCells.Validators;

public class CreateOrUpdateSealingRingCommandValidator : ContextAbstractValidator<CreateOrUpdateSealingRingCommand, DynamicValidationContext>
{
    public CreateOrUpdateSealingRingCommandValidator()
    {
    }
}
