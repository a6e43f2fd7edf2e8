/*
 * Validator for RemoveDeviceChannel that includes only the shared ChannelId rules. The command
 * must carry a non-null channel id that is not Guid.Empty, and no name is checked.
 */
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators
{
    public class RemoveChannelValidator : CommandValidator<RemoveDeviceChannel>
    {
        public RemoveChannelValidator()
        {
            Include(new ChannelId<RemoveDeviceChannel>());
        }
    }
}
