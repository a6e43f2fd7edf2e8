/*
 * Reusable rule set for any command exposing IChannelId. It requires a channel id that is present
 * and not Guid.Empty.
 */
using System;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.Validators.Components
{
    public class ChannelId<T> : ValidatorBase<T> where T : IChannelId
    {
        public ChannelId()
        {
            RuleFor(item => item.ChannelId).NotNull().BuildWithError();
            // NotEqual(Guid.Empty) rejects an all-zero id.
            RuleFor(item => item.ChannelId).NotEqual(Guid.Empty).BuildWithError();
        }
    }
}
