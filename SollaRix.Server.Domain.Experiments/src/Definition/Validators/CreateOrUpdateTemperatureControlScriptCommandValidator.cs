/*
 * Validator for the temperature control script create-or-update command, typed on the chamber
 * script request; its constructor adds no rules of its own.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts.Requests;

namespace SollaRix.Server.Domain.Experiments.Definition.Validators
{
    public class CreateOrUpdateTemperatureControlScriptCommandValidator : ContextAbstractValidator<CreateOrUpdateTemperatureControlScriptCommand, DynamicValidationContext>
    {
        public CreateOrUpdateTemperatureControlScriptCommandValidator()
        {
        }
    }
}
