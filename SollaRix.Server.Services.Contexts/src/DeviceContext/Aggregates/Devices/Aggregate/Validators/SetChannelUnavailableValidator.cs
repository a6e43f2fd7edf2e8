/*
 * Validator for SetChannelUnavailableDeviceCommand that includes only the shared ChannelId rules.
 * The command therefore needs a non-null channel id other than Guid.Empty.
 */
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators
{
    public class SetChannelUnavailableValidator : CommandValidator<SetChannelUnavailableDeviceCommand>
    {
        public SetChannelUnavailableValidator()
        {
            Include(new ChannelId<SetChannelUnavailableDeviceCommand>());
        }
    }
}
