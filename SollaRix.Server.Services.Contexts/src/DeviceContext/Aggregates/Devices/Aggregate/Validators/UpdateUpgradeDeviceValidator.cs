/*
 * Validator for UpdateDevice that declares no rules of its own.
 */
using FluentValidation;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators
{
    public class UpdateUpgradeDeviceValidator : CommandValidator<UpdateDevice>
    {
        public UpdateUpgradeDeviceValidator()
        {
        }
    }
}
