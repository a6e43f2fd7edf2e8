/*
 * Reusable rule set for IChannelId types with two separate rules on ChannelId, a NotNull check and
 * a NotEqual(Guid.Empty) check, so an unset id fails validation.
 */
using System;
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components
{
    public class ChannelId<T> : ValidatorBase<T> where T : IChannelId
    {
        public ChannelId()
        {
            this.RuleFor(item => item.ChannelId).NotNull().BuildWithError();
            this.RuleFor(item => item.ChannelId).NotEqual(Guid.Empty).BuildWithError();
        }
    }
}
