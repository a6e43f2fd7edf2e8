/*
 * Validator that keeps ActualTemperature within the inclusive range -10 to 100. Each bound is a
 * separate rule with its own error code, so 120 fails only the upper rule, and -10 and 100 both
 * pass.
 */
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators
{
    public class ChangeActualTemperatureValidator : CommandValidator<ChangeActualTemperature>
    {
        public ChangeActualTemperatureValidator()
        {
            // The cast makes the lower bound a decimal, because the literal -10 alone would be an
            // int.
            RuleFor(item => item.ActualTemperature)
                .GreaterThanOrEqualTo((decimal)-10)
                .WithErrorCode(Name + "-1")
                .WithSeverity(Severity.Error);

            RuleFor(item => item.ActualTemperature)
                .LessThanOrEqualTo(100)
                .WithErrorCode(Name + " -2")
                .WithSeverity(Severity.Error);
        }
    }
}
