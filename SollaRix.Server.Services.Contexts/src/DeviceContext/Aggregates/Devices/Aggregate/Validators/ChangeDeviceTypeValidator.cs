/*
 * Validator for ChangeTesterType that only requires Type to be non-null, using FluentValidation's
 * default code and severity because no builder is chained.
 */
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators
{
    public class ChangeDeviceTypeValidator : CommandValidator<ChangeTesterType>
    {
        public ChangeDeviceTypeValidator()
        {
            RuleFor(item => item.Type).NotNull();
        }
    }
}
