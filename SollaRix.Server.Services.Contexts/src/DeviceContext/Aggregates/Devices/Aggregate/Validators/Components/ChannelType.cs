/*
 * Reusable rule set for any IChannelType command that requires ChannelType to be non-null and
 * reports a failure as an error.
 */
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators.Components
{
    public class ChannelType<T> : ValidatorBase<T> where T : IChannelType
    {
        public ChannelType()
        {
            RuleFor(item => item.ChannelType).NotNull().BuildWithError();
        }
    }
}
