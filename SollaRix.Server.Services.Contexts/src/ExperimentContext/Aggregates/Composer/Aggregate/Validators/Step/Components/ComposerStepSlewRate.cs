/*
 * Checks a step's slew rate against a wide range built with BuildWithError and a narrower band
 * built with BuildWithWarning, and requires a SiPrefix.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components
{
    using SollaRix.Server.Contract;
    using SollaRix.Server.Contract.Infrastructure.Commands;

    using FluentValidation;

    public class ComposerStepSlewRate<T> : ValidatorBase<T>
        where T : IComposerStepSlewRate
    {
        public ComposerStepSlewRate()
        {
            // Each WithMessage belongs to the check before it. So 200000 gives the range message,
            // and 0, which is inside the range, gives the not-zero message.
            this.RuleFor(item => item.SlewRate)
                .InclusiveBetween(-100000, 100000)
                .WithMessage(item => "'SlewRate' must be between -100000 mV/s and 100000 mV/s")
                .NotEqual(0)
                .WithMessage(item => "'SlewRate' must not be 0 mV/s")
                .BuildWithError();
            // A value such as 5000 passes the rule above but fails this one; ±1000 pass.
            this.RuleFor(item => item.SlewRate)
                .InclusiveBetween(-1000, 1000)
                .WithMessage(_ => "Value not between -1000 mV/s and 1000 mV/s is out of specification")
                .BuildWithWarning();
            this.RuleFor(item => item.SiPrefix)
                .NotNull()
                .BuildWithError();
        }
    }
}
