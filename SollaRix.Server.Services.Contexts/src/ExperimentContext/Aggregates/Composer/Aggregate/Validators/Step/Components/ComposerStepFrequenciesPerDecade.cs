/*
 * Validates FrequenciesPerDecade with two independent rules on the same property. A hard range of
 * 0 to 10000 reports an error, and a narrower band of 1 to 100 reports a warning.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

public class ComposerStepFrequenciesPerDecade<T> : ValidatorBase<T> where T : IComposerStepFrequenciesPerDecade
{
    public ComposerStepFrequenciesPerDecade()
    {
        // FrequenciesPerDecade
        this.RuleFor(item => item.FrequenciesPerDecade)
            .InclusiveBetween(0, 10000)
            .WithMessage((_) => $"Value must be between {0} and {10000}.")
            .BuildWithError();

        // Both rules run separately. For example, 500 passes the error rule but still warns, 0
        // passes the error rule yet warns, and 20000 produces both an error and a warning.
        this.RuleFor(item => item.FrequenciesPerDecade)
            .InclusiveBetween(1, 100)
            .WithMessage((_) => $"Value not between {1} and {100} is out of specification.")
            .BuildWithWarning();
    }
}
