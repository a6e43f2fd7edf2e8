/*
 * Validates OrderMagnitude with a hard error range of 0 to 1000 and a separate warning for any
 * value other than 2 or 10.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

public class ComposerStepOrderMagnitude<T> : ValidatorBase<T> where T : IComposerStepOrderMagnitude
{
    /// <summary>
    /// The two rules are independent. For example, 5 passes the range but warns, 10 passes both,
    /// and 2000 fails the range and also warns because it is neither 2 nor 10.
    /// </summary>
    public ComposerStepOrderMagnitude()
    {
        // OrderMagnitude
        this.RuleFor(item => item.OrderMagnitude)
            .InclusiveBetween(
                0,
                1000)
            .WithMessage((_) => $"Value must be between {0} and {1000}.")
            .BuildWithError();

        // A warning is raised when the value is neither 2 nor 10;
        // the values 2 and 10 pass.
        this.RuleFor(item => item.OrderMagnitude)
            .Must(value => value == 2 || value == 10)
            .WithMessage((_) => $"Value not equal to {2} or {10} is out of specification.")
            .BuildWithWarning();
    }
}
