/*
 * Validator for the chamber control script delete command from the chamber script contracts; its
 * constructor adds no rules of its own.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts.Requests;

namespace SollaRix.Server.Domain.Experiments.Definition.Validators
{
    public class DeleteChamberControlScriptCommandValidator : ContextAbstractValidator<DeleteChamberControlScriptCommand, DynamicValidationContext>
    {
        public DeleteChamberControlScriptCommandValidator()
        {
        }
    }
}
