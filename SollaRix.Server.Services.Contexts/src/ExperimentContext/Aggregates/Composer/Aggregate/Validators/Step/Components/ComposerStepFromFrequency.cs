/*
 * Validates a step's start frequency and SI prefix. The frequency has a lower bound of 0.00001 and
 * an upper bound of 100000, each in its own rule with a message naming the property, and a missing
 * prefix is an error.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

public class ComposerStepFromFrequency<T> : ValidatorBase<T> where T : IComposerStepFromFrequency
{
    /// <summary>
    /// Because the bounds are separate rules, an out-of-range value fails only one of them. For
    /// example, 0.000005 triggers only the lower-bound message, and 200000 triggers only the
    /// upper-bound message.
    /// </summary>
    public ComposerStepFromFrequency()
    {
        // FromFrequency
        this.RuleFor(item => item.FromFrequency)
            .GreaterThanOrEqualTo(0.00001m)
            .WithMessage(item => $"'{nameof(item.FromFrequency)}' must be greater or equal than 0.00001 Hz")
            .BuildWithError();

        // FromFrequency
        this.RuleFor(item => item.FromFrequency)
            .LessThanOrEqualTo(100000)
            .WithMessage(item => $"'{nameof(item.FromFrequency)}' must be less or equal than 100000 Hz")
            .BuildWithError();

        // SiPrefixEnum
        this.RuleFor(item => item.SiPrefix)
            .NotNull()
            .BuildWithError();
    }
}
