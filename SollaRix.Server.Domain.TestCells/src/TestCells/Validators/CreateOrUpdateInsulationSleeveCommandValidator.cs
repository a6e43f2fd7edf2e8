/*
 * Declares a validator for CreateOrUpdateInsulationSleeveCommand whose constructor adds no rules
 * of its own to the command.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.TestCells.Contract.Requests;

namespace SollaRix.Server.Domain.TestCells.TestCells.Validators;

public class CreateOrUpdateInsulationSleeveCommandValidator : ContextAbstractValidator<CreateOrUpdateInsulationSleeveCommand, DynamicValidationContext>
{
    public CreateOrUpdateInsulationSleeveCommandValidator()
    {
    }
}
