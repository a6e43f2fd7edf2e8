/*
 * Validates SynchronizeChannel by merging the DeviceId and SerialNumber rules. The command needs a
 * DeviceId other than Guid.Empty and a non-blank serial number of 1 to 50 characters, and each
 * failing rule adds its own error.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators
{
    public class SynchronizeChannelValidator : CommandValidator<SynchronizeChannel>
    {
        public SynchronizeChannelValidator()
        {
            Include(new DeviceId<SynchronizeChannel>());
            Include(new SerialNumber<SynchronizeChannel>());
        }
    }
}
