/*
 * Limits a step's ToFrequency to 0.00001–62500 Hz with rules built with BuildWithError. It flags
 * values above 10000 Hz with a rule built with BuildWithWarning, and requires a SiPrefix.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components
{
    using SollaRix.Server.Contract;
    using SollaRix.Server.Contract.Infrastructure.Commands;

    using FluentValidation;

    public class ComposerStepToFrequency<T> : ValidatorBase<T>
        where T : IComposerStepToFrequency
    {
        public ComposerStepToFrequency()
        {
            this.RuleFor(item => item.ToFrequency)
                .GreaterThanOrEqualTo(0.00001M)
                .WithMessage(item => "'ToFrequency' must be greater or equal than 0.00001 Hz")
                .BuildWithError();
            this.RuleFor(item => item.ToFrequency)
                .LessThanOrEqualTo(62500)
                .WithMessage(item => "'ToFrequency' must be less or equal than 62500 Hz")
                .BuildWithError();
            // The rules are independent, so 20000 Hz fails only this one, while 70000 Hz fails
            // both this rule and the 62500 limit.
            this.RuleFor(item => item.ToFrequency)
                .LessThanOrEqualTo(10000)
                .WithMessage(_ => "Value above 10000 Hz is out of specification")
                .BuildWithWarning();
            this.RuleFor(item => item.SiPrefix)
                .NotNull()
                .BuildWithError();
        }
    }
}
