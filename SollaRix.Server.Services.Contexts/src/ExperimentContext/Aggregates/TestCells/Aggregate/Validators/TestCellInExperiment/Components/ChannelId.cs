using FluentValidation;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components
{
    /// <summary>
    /// Requires a channel on any model exposing IChannelId; the all-zero Guid, which an identifier
    /// left at its default holds, is rejected as well as null.
    /// </summary>
    public class ChannelId<T> : ValidatorBase<T>
        where T : IChannelId
    {
        public ChannelId()
        {
            RuleFor(item => item.ChannelId)
                .NotNull()
                .NotEqual(Guid.Empty)
                .BuildWithError();
        }
    }
}
