/*
 * Reusable channel-name rules. A null Name is only a warning, while a Name longer than 50
 * characters is an error, so a name of 51 characters fails.
 */
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators.Components
{
    public class ChannelName<T> : ValidatorBase<T> where T : IChannelName, IChannelId
    {
        public ChannelName()
        {
            RuleFor(item => item.Name).NotNull().BuildWithWarning();

            RuleFor(item => item.Name).MaximumLength(50).BuildWithError();
        }
    }
}
