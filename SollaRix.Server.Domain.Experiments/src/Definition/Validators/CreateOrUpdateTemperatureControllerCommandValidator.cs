/*
 * Validator for the temperature controller create-or-update command from the chamber contracts;
 * its constructor adds no rules, so it contributes no own checks.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Requests;

namespace SollaRix.Server.Domain.Experiments.Definition.Validators
{
    public class CreateOrUpdateTemperatureControllerCommandValidator : ContextAbstractValidator<CreateOrUpdateTemperatureControllerCommand, DynamicValidationContext>
    {
        public CreateOrUpdateTemperatureControllerCommandValidator()
        {
        }
    }
}
