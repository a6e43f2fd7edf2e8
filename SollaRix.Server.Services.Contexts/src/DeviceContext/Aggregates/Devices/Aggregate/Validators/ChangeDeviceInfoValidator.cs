/*
 * Validator that requires ControllerCurrentVersion and OsVersion on ChangeDeviceInfo to be
 * non-empty. Each rule is finished by BuildWithError, so every failure is reported as an error.
 */
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators
{
    public class ChangeDeviceInfoValidator : CommandValidator<ChangeDeviceInfo>
    {
        public ChangeDeviceInfoValidator()
        {
            RuleFor(item => item.ControllerCurrentVersion).NotEmpty().BuildWithError();
            RuleFor(item => item.OsVersion).NotEmpty().BuildWithError();
        }
    }
}
