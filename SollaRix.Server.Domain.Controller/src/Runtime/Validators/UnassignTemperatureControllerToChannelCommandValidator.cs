/*
 * Validates UnassignTemperatureControllerFromChannelCommand by requiring a non-empty ControllerId
 * and ChannelId, but unlike the assign validator it checks no temperature-controller identifier.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Controllers.Contract.Commands;
using FluentValidation;


namespace SollaRix.Server.Domain.Controller.Runtime.Validators
{
    public class UnassignTemperatureControllerToChannelCommandValidator : ContextAbstractValidator<UnassignTemperatureControllerFromChannelCommand, DynamicValidationContext>
    {
        public UnassignTemperatureControllerToChannelCommandValidator()
        {
            RuleFor(x => x.ControllerId).NotEmpty();
            RuleFor(x => x.ChannelId).NotEmpty();
        }
    }
}
