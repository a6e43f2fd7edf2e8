/*
 * Reusable rule set for any IChannelId command. ChannelId must be non-null and must not equal
 * Guid.Empty, and each failure is built as an error.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators.Components
{
    public class ChannelId<T> : ValidatorBase<T> where T : IChannelId
    {
        public ChannelId()
        {
             RuleFor(item => item.ChannelId).NotNull().BuildWithError();
             RuleFor(item => item.ChannelId).NotEqual(default(Guid)).BuildWithError();
        }
    }
}
