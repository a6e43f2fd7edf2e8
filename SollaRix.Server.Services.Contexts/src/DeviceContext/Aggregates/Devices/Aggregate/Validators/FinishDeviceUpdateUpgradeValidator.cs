/*
 * Validator for FinishDeviceUpdateUpgrade that declares no rules; its FluentValidation.Validators
 * import is not used.
 */
using FluentValidation;
using FluentValidation.Validators;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators
{
    public class FinishDeviceUpdateUpgradeValidator : CommandValidator<FinishDeviceUpdateUpgrade>
    {
        public FinishDeviceUpdateUpgradeValidator()
        {
        }
    }
}
