/*
 * Supplies an empty rule set for ResetChannelCommand: the constructor registers nothing, so this
 * class accepts the command as given.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Controllers.Contract.Commands;
using FluentValidation;


namespace SollaRix.Server.Domain.Controller.Runtime.Validators
{
    public class ResetChannelCommandValidator : ContextAbstractValidator<ResetChannelCommand, DynamicValidationContext>
    {
        public ResetChannelCommandValidator()
        {
        }
    }
}
