/*
 * Checks the recording thresholds of a composer step: one current delta and three voltage deltas,
 * each checked by its own independent rules. Every delta must be above 0 and at most 99999. The
 * three voltage deltas also get a rule built with BuildWithWarning that flags values under 0.1 mV.
 * The current delta has no such rule.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components
{
    using SollaRix.Server.Contract;
    using SollaRix.Server.Contract.Infrastructure.Commands;

    using FluentValidation;

    public class ComposerStepRecordingCriteria<T> : ValidatorBase<T>
        where T : IComposerStepRecordingCriteria
    {
        public ComposerStepRecordingCriteria()
        {
            // The upper and lower bounds are separate rules, so each failing side gives its own
            // message: 99999 passes, and 100000 fails only this rule.
            this.RuleFor(item => item.DeltaCurrentIMilliAmpere)
                .LessThanOrEqualTo(99999)
                .WithMessage(_ => "Value must not be above 99999 mA")
                .BuildWithError();
            // Zero and negative values fail here, and no higher floor follows for the current, so
            // 0.001 mA passes every rule on this property.
            this.RuleFor(item => item.DeltaCurrentIMilliAmpere)
                .GreaterThan(0)
                .WithMessage(_ => "Value must not be 0 mA and below")
                .BuildWithError();
            this.RuleFor(item => item.DeltaVoltageV12)
                .LessThanOrEqualTo(99999)
                .WithMessage(_ => "Value must not be above 99999 mV")
                .BuildWithError();
            this.RuleFor(item => item.DeltaVoltageV12)
                .GreaterThan(0)
                .WithMessage(_ => "Value must not be 0 mV and below")
                .BuildWithError();
            // Values between 0 and 0.1 pass both rules above but fail this one, for example 0.05
            // mV. A value of 0 fails both the rule above and this one.
            this.RuleFor(item => item.DeltaVoltageV12)
                .GreaterThanOrEqualTo((decimal)0.1)
                .WithMessage(_ => "Value below 0.1 mV is out of specification")
                .BuildWithWarning();
            this.RuleFor(item => item.DeltaVoltageV1R)
                .LessThanOrEqualTo(99999)
                .WithMessage(_ => "Value must not be above 99999 mV")
                .BuildWithError();
            this.RuleFor(item => item.DeltaVoltageV1R)
                .GreaterThan(0)
                .WithMessage(_ => "Value must not be 0 mV and below")
                .BuildWithError();
            this.RuleFor(item => item.DeltaVoltageV1R)
                .GreaterThanOrEqualTo((decimal)0.1)
                .WithMessage(_ => "Value below 0.1 mV is out of specification")
                .BuildWithWarning();
            this.RuleFor(item => item.DeltaVoltageV2R)
                .LessThanOrEqualTo(99999)
                .WithMessage(_ => "Value must not be above 99999 mV")
                .BuildWithError();
            this.RuleFor(item => item.DeltaVoltageV2R)
                .GreaterThan(0)
                .WithMessage(_ => "Value must not be 0 mV and below")
                .BuildWithError();
            this.RuleFor(item => item.DeltaVoltageV2R)
                .GreaterThanOrEqualTo((decimal)0.1)
                .WithMessage(_ => "Value below 0.1 mV is out of specification")
                .BuildWithWarning();
        }
    }
}
