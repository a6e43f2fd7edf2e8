/*
 * Validates a SynchronizeChannels command in two layers. The outer validator rejects a null
 * ChannelsToSynchronize collection. It then runs SynchronizeChannelValidator on every element,
 * applying the shared channel-id and channel-name rules to each one.
 */
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators
{
    public class SynchronizeChannelsValidator :
        CommandValidator<SynchronizeChannels>
    {
        public SynchronizeChannelsValidator()
        {
            RuleFor(item => item.ChannelsToSynchronize).NotNull().BuildWithError();

            // An empty collection passes. Each element failure is reported under an indexed
            // property path such as ChannelsToSynchronize[2].
            RuleForEach(item => item.ChannelsToSynchronize).SetValidator(new SynchronizeChannelValidator());
        }
    }

    /// <summary>
    /// Per-item validator that is also used on its own to check a single SynchronizeChannel.
    /// </summary>
    public class SynchronizeChannelValidator :
        CommandValidator<SynchronizeChannel>
    {
        public SynchronizeChannelValidator()
        {
            Include(new Components.ChannelId<SynchronizeChannel>());
            Include(new Components.ChannelName<SynchronizeChannel>());
        }
    }
}
