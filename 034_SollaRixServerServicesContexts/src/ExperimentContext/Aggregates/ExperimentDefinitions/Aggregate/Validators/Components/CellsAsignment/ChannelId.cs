namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAsignment;

using SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Enveironment.ExperimentContext.Aggregates.ExperimentDefinitions.Requests;
using FluentValidation;
using SollaRix.Server.Contract.Enveironment;

/// <summary>
/// A channel identifier must be set.
/// </summary>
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

        // A non-null identifier may still be Guid.Empty, so this rule rejects it separately, with
        // its own error.
        RuleFor(item => item.ChannelId)
            .NotEqual(Guid.Empty).BuildWithError();
    }
}
