/*
 * Adds no validation rules for ConfirmErrorsOnChannelsCommand, and with an empty constructor any
 * instance of the command passes the checks defined in this class.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Controllers.Contract.Commands;
using FluentValidation;


namespace SollaRix.Server.Domain.Controller.Runtime.Validators
{
    public class ConfirmErrorsOnChannelsCommandValidator : ContextAbstractValidator<ConfirmErrorsOnChannelsCommand, DynamicValidationContext>
    {
        public ConfirmErrorsOnChannelsCommandValidator()
        {
        }
    }
}
