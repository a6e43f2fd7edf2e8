/*
 * A reusable rule set for averaging that places two nested inclusive ranges on Average, each
 * finished by a different build call.
 */
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

public class ComposerStepAverage<T> : ValidatorBase<T> where T : IComposerStepAverage {
    /// <summary>
    /// With Average 5000, the first rule passes but the second fails with its out-of-specification
    /// message. With 20000 or 0, both rules fail, and with 500 neither fails.
    /// </summary>
    public ComposerStepAverage() {
        // Average
        RuleFor(item => item.Average)
            .InclusiveBetween(1, 10000)
            .WithMessage(_ => "Value must be between 1 and 10000")
            .BuildWithError();

        // Average
        RuleFor(item => item.Average)
            .InclusiveBetween(1, 1000)
            .WithMessage(_ => "Value not between 1 and 1000 is out of specification")
            .BuildWithWarning();
    }
}
