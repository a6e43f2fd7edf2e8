/*
 * Reusable rule for commands exposing a nullable ChannelType: any value passes as long as one is
 * set, and a command carrying null fails.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components
{
    public class ChannelType<T> : ValidatorBase<T> where T : IChannelType
    {
        public ChannelType()
        {
            RuleFor(item => item.ChannelType).NotNull().BuildWithError("channelTypeShouldNotBeNull");
        }
    }
}
