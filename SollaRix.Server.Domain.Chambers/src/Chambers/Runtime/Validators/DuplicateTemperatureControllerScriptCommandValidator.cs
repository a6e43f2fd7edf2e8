/*
 * Validator for DuplicateTemperatureControllerScriptCommand in the dynamic validation context; its
 * empty constructor adds no rules beyond what its ContextAbstractValidator base supplies.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts.Requests;
using FluentValidation;

namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators;

public class DuplicateTemperatureControllerScriptCommandValidator :
    ContextAbstractValidator<DuplicateTemperatureControllerScriptCommand, DynamicValidationContext>
{
    public DuplicateTemperatureControllerScriptCommandValidator()
    {
    }
}
