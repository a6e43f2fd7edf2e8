/*
 * Validator for the electrode create-or-update command; its constructor adds no rules, so it
 * contributes no checks of its own.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.TestCells.Contract.Requests;

namespace SollaRix.Server.Domain.Experiments.Definition.Validators
{
    public class CreateOrUpdateElectrodeCommandValidator : ContextAbstractValidator<CreateOrUpdateElectrodeCommand, DynamicValidationContext>
    {
        public CreateOrUpdateElectrodeCommandValidator()
        {
        }
    }
}
