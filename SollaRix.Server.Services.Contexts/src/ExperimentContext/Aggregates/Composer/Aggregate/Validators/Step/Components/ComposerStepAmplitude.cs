/*
 * A reusable rule set for any command that exposes the amplitude interface. Its only rule requires
 * SiPrefix to be non-null and finishes the rule with BuildWithError.
 */
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

public class ComposerStepAmplitude<T> : ValidatorBase<T> where T : IComposerStepAmplitude {
    /// <summary>
    /// Nothing here checks the amplitude's numeric value itself. Only the presence of its SI prefix
    /// is enforced.
    /// </summary>
    public ComposerStepAmplitude() {
        // SiPrefix
        RuleFor(item => item.SiPrefix)
            .NotNull()
            .BuildWithError();
    }
}
