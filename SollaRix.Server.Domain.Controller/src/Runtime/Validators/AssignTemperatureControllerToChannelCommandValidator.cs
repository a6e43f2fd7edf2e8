/*
 * Validates AssignTemperatureControllerToChannelCommand by requiring ControllerId, ChannelId and
 * TemperatureControllerId to be non-empty. FluentValidation's NotEmpty fails on null, empty or
 * default values, so a command missing any of these identifiers is rejected.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Controllers.Contract.Commands;
using FluentValidation;


namespace SollaRix.Server.Domain.Controller.Runtime.Validators
{
    public class AssignTemperatureControllerToChannelCommandValidator : ContextAbstractValidator<AssignTemperatureControllerToChannelCommand, DynamicValidationContext>
    {
        public AssignTemperatureControllerToChannelCommandValidator()
        {
            RuleFor(x => x.ControllerId).NotEmpty();
            RuleFor(x => x.ChannelId).NotEmpty();
            RuleFor(x => x.TemperatureControllerId).NotEmpty();
        }
    }
}
