/*
 * A reusable rule set for any command that exposes the bandwidth interface. Its only rule rejects
 * a null Bandwidth and finishes the rule with BuildWithError.
 */
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

public class ComposerStepBandwidth<T> : ValidatorBase<T> where T : IComposerStepBandwidth {
    /// <summary>
    /// Only nullness is checked, so any non-null bandwidth value passes this component.
    /// </summary>
    public ComposerStepBandwidth() {
        // Bandwidth
        RuleFor(item => item.Bandwidth)
            .NotNull()
            .BuildWithError();
    }
}
