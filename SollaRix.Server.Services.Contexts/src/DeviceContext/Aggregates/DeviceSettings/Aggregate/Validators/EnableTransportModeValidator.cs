/*
 * FluentValidation validator for EnableTransportMode with an empty constructor, so it declares no
 * rules itself and relies on CommandValidator<EnableTransportMode>.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate.Validators
{
    public class EnableTransportModeValidator : CommandValidator<EnableTransportMode>
    {
        public EnableTransportModeValidator()
        {
        }
    }
}
