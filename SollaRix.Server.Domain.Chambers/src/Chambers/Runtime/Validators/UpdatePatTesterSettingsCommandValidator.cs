/*
 * Validator for UpdatePatTesterSettingsCommand in the dynamic validation context; it declares no
 * rules itself and leaves any checks to its base.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Controllers.Contract.Commands;
using FluentValidation;

namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators;

public class UpdatePatTesterSettingsCommandValidator :
    ContextAbstractValidator<UpdatePatTesterSettingsCommand, DynamicValidationContext>
{
    public UpdatePatTesterSettingsCommandValidator()
    {
    }
}
