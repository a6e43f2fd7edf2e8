/*
 * Reusable rule for commands exposing a nullable UsbConnectionState: ChannelState must be set, so
 * a command carrying null fails under channelStateShouldNotBeNull.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components
{
    public class ChannelState<T> : ValidatorBase<T> where T : IChannelState
    {
        public ChannelState()
        {
            RuleFor(item => item.ChannelState).NotNull().BuildWithError("channelStateShouldNotBeNull");
        }
    }
}
