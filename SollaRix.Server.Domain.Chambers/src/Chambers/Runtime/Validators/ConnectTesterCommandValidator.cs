/*
 * Validator for ConnectTesterCommand in the dynamic validation context; it declares no rules
 * itself and leaves any checks to its base.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Controllers.Contract.Connections.Commands;
using FluentValidation;

namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators;

public class ConnectTesterCommandValidator : ContextAbstractValidator<ConnectTesterCommand, DynamicValidationContext>
{
    public ConnectTesterCommandValidator()
    {
    }
}
