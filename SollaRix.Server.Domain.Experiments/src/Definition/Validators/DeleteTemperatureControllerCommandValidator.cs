/*
 * Validator for the temperature controller delete command from the chamber contracts; its
 * constructor adds no rules, so it contributes no checks of its own.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Requests;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Definition.Validators
{
    public class DeleteTemperatureControllerCommandValidator : ContextAbstractValidator<DeleteTemperatureControllerCommand, DynamicValidationContext>
    {
        public DeleteTemperatureControllerCommandValidator()
        {
        }
    }
}
