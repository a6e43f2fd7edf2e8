/*
 * Requires SetBuildInChamberTemperatureCommand to carry a non-empty ControllerId and
 * TemperatureControllerId, and checks no other property of the command.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Controllers.Contract.Commands;
using FluentValidation;

namespace SollaRix.Server.Domain.Controller.Runtime.Validators
{
    public class SetBuildInChamberTemperatureCommandValidator : ContextAbstractValidator<SetBuildInChamberTemperatureCommand, DynamicValidationContext>
    {
        public SetBuildInChamberTemperatureCommandValidator()
        {
            RuleFor(x => x.ControllerId).NotEmpty();

            RuleFor(x => x.TemperatureControllerId).NotEmpty();
        }
    }
}
