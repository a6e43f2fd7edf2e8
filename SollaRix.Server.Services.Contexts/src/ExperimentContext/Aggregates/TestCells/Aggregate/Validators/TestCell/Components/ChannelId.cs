/*
 * Checks that a command's ChannelId is present and is not Guid.Empty. Insert and remove validators
 * include this component.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell.Components
{
    public class ChannelId<T> : ValidatorBase<T> where T :  IChannelId
    {
        public ChannelId()
        {
            this.RuleFor(item => item.ChannelId)
                .NotNull()
                .BuildWithError();
            // Rejects a default Guid, which a NotNull check alone would not catch for a
            // non-nullable value.
            this.RuleFor(item => item.ChannelId)
                .NotEqual(Guid.Empty)
                .BuildWithError();
        }
    }
}
