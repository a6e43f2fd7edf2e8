/*
 * Range check for ChangeNominalTemperature: when ControlTemperature is true, NominalTemperature
 * must lie between 10 and 80 inclusive, and when it is false neither rule applies. For example,
 * with control on, 85 fails the upper rule and 9.5 fails the lower one. With control off, any
 * value passes.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate.Validators;

public class ChangeNominalTemperatureValidator : CommandValidator<ChangeNominalTemperature>
{
    public ChangeNominalTemperatureValidator()
    {
        RuleFor(item => item.NominalTemperature).LessThanOrEqualTo(80M)
                                                .When(item => item.ControlTemperature)
                                                .BuildWithError();

        RuleFor(item => item.NominalTemperature).GreaterThanOrEqualTo(10)
                                                .When(item => item.ControlTemperature)
                                                .BuildWithError();
    }
}
