/*
 * Validator for the set-point command of the temperature controller from the chamber contracts;
 * its constructor adds no rules, so it contributes no checks of its own.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Requests;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Definition.Validators
{
    public class TemperatureControllerSetTemperatureSetPointCommandValidator : ContextAbstractValidator<TemperatureControllerSetTemperatureSetPointCommand, DynamicValidationContext>
    {
        public TemperatureControllerSetTemperatureSetPointCommandValidator()
        {

        }
    }
}
