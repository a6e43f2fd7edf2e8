/*
 * Checks that a command's ChannelName is present and between 1 and 50 characters long. The
 * component is shared by the insert and rename-channel validators.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell.Components
{
    public class ChannelName<T> : ValidatorBase<T> where T : IChannelName
    {
        public ChannelName()
        {
            this.RuleFor(item => item.ChannelName)
                .NotNull();
            // An empty string fails here with length 0, and so does a 51-character name.
            this.RuleFor(item => item.ChannelName)
                .Length(1, 50)
                .BuildWithError();
        }
    }
}
