/*
 * Validator for ConfirmErrorsOnChannelsCommand in the dynamic validation context; its empty
 * constructor registers no rules of its own.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Controllers.Contract.Commands;
using FluentValidation;

namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators;

public class ConfirmErrorsOnChannelsCommandValidator :
    ContextAbstractValidator<ConfirmErrorsOnChannelsCommand, DynamicValidationContext>
{
    public ConfirmErrorsOnChannelsCommandValidator()
    {
    }
}
