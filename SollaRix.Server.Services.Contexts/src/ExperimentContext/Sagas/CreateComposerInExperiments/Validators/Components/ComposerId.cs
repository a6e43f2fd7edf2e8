/*
 * Reusable rule set for any command exposing IComposerId that rejects a missing composer id and
 * the empty Guid.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposerInExperiments.Validators.Components;

public class ComposerId<T> : ValidatorBase<T>
    where T : IComposerId
{
    /// <summary>
    /// default(Guid) is Guid.Empty, which an unset id holds.
    /// </summary>
    public ComposerId()
    {
        RuleFor(item => item.ComposerId).NotNull().BuildWithError();
        // Each rule is built separately, so each reports its own error.
        RuleFor(item => item.ComposerId).NotEqual(default(Guid)).BuildWithError();
    }
}
