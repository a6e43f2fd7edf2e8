/*
 * Validator for AddDeviceChannel built only from the shared component rule sets: the channel id
 * must be non-null and not Guid.Empty, and the name must not exceed 50 characters.
 */
using FluentValidation;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators
{
    public class AddDeviceChannelValidator : CommandValidator<AddDeviceChannel>
    {
        public AddDeviceChannelValidator()
        {
            Include(new ChannelId<AddDeviceChannel>());
            Include(new ChannelName<AddDeviceChannel>());
        }
    }
}
