/*
 * Requires a channel name on any command implementing IChannelName, as a rule set that other
 * validators can include.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.SignalR;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.SyncExperimentTestCell
{
    public class ChannelName<T> : ValidatorBase<T>
        where T : IChannelName
    {
        public ChannelName() : base()
        {
            // If ChannelName is a string, NotEmpty fails for null, for "" and for a name of only
            // whitespace such as "   ".
            this.RuleFor(item => item.ChannelName).NotEmpty().BuildWithError();
        }
    }
}
