/*
 * Validator for DeleteTemperatureControllerCommand in the dynamic validation context; it declares
 * no rules itself, so the deletion request is checked only by whatever its base supplies.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Requests;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;

namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators;

public class DeleteTemperatureControllerCommandValidator :
    ContextAbstractValidator<DeleteTemperatureControllerCommand, DynamicValidationContext>
{
    public DeleteTemperatureControllerCommandValidator()
    {
    }
}
