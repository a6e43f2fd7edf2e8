/*
 * Validator for the temperature controller script duplicate command from the chamber contracts;
 * its constructor adds no rules, so it contributes no own checks.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts.Requests;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Definition.Validators
{
    public class DuplicateTemperatureControllerScriptCommandValidator : ContextAbstractValidator<DuplicateTemperatureControllerScriptCommand, DynamicValidationContext>
    {
        public DuplicateTemperatureControllerScriptCommandValidator()
        {
        }
    }
}
