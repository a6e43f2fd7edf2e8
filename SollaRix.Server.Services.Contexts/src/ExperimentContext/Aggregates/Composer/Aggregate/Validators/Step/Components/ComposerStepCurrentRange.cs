/*
 * A reusable rule set for any command that exposes the current range interface. Its only rule
 * rejects a null CurrentRange through BuildWithError.
 */
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

public class ComposerStepCurrentRange<T> : ValidatorBase<T> where T : IComposerStepCurrentRange {
    /// <summary>
    /// Commands that change the current range rely on this component for their only check on the
    /// range itself.
    /// </summary>
    public ComposerStepCurrentRange() {
        // CurrentRange
        RuleFor(item => item.CurrentRange)
            .NotNull()
            .BuildWithError();
    }
}
