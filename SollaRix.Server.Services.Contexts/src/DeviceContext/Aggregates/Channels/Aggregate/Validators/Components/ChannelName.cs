/*
 * Requires a ChannelName of 1 to 50 characters: an empty or 51-character name fails, while a null
 * name is not checked by Length.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components
{
    public class ChannelName<T> : ValidatorBase<T> where T : IChannelName
    {
        public ChannelName()
        {
            RuleFor(item => item.ChannelName).Length(1,50).BuildWithError("channelNameLength");
        }
    }
}
