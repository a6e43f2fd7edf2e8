/*
 * Registers no rules for UnassignDeletedTemperatureControllerFromChannelsCommand, and because the
 * constructor body is empty the command passes this validator's own checks regardless of the
 * identifiers it holds.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Controllers.Contract.Commands;
using FluentValidation;


namespace SollaRix.Server.Domain.Controller.Runtime.Validators
{
    public class UnassignDeletedTemperatureControllerFromChannelsCommandValidator : ContextAbstractValidator<UnassignDeletedTemperatureControllerFromChannelsCommand, DynamicValidationContext>
    {
        public UnassignDeletedTemperatureControllerFromChannelsCommandValidator()
        {
        }
    }
}
