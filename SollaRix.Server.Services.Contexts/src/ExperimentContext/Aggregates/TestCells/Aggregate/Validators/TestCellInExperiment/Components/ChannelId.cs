using FluentValidation;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components
{
    /// <summary>
    /// Requires a channel on any model exposing IChannelId; only null is rejected, any non-null
    /// value passes.
    /// </summary>
    public class ChannelId<T> : ValidatorBase<T>
        where T : IChannelId
    {
        public ChannelId()
        {
            RuleFor(item => item.ChannelId)
                .NotNull()
                .BuildWithError();
        }
    }
}
