/*
 * Provides a validator type for DisconnectTesterCommand whose empty constructor adds no rules,
 * leaving the command's properties unchecked by this class.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Controllers.Contract.Connections.Commands;
using FluentValidation;


namespace SollaRix.Server.Domain.Controller.Runtime.Validators
{
    public class DisconnectTesterCommandValidator : ContextAbstractValidator<DisconnectTesterCommand, DynamicValidationContext>
    {
        public DisconnectTesterCommandValidator()
        {
        }
    }
}
