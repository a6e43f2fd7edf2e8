/*
 * Validates RenameChannel with only the ChannelName rule: a new name of 1 to 50 characters passes,
 * and an empty or 51-character name fails under channelNameLength.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators
{
    public class RenameChannelValidator : CommandValidator<RenameChannel>
    {
        public RenameChannelValidator()
        {
            Include(new ChannelName<RenameChannel>());
        }
    }
}
