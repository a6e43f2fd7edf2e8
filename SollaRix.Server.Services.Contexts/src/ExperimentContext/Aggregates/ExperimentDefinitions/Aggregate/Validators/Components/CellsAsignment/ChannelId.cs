/*
 * Checks that a command exposing a channel identifier carries a set, non-empty Guid, using two
 * FluentValidation rules declared in the constructor.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAsignment;

using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

public class ChannelId<T> : ValidatorBase<T>
    where T : IChannelId
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ChannelId{T}"/> class.
    /// </summary>
    public ChannelId()
    {
        RuleFor(item => item.ChannelId)
            .NotNull().BuildWithError();

        // This is a separate rule from the null check, so each failure is reported on its own.
        RuleFor(item => item.ChannelId)
            .NotEqual(Guid.Empty).BuildWithError();
    }
}
