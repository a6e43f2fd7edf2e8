/*
 * Validates a ComposerScriptContent with FluentValidation: the constructor builds one nested rule
 * tree that walks each step, its limit groups, their limits and jump targets, its recording
 * criteria and its type-specific configuration. Private static helpers add the rules for each kind
 * of nested value and are shared between step types that carry the same value, so the voltage,
 * current and frequency bounds are defined in one place. Most numeric values get two layers of
 * bounds: a wider hard limit and a narrower "out of specification" limit whose chain ends in
 * BuildWithWarning. A jump target in a limit group is checked against the step numbers of the
 * whole script, so that rule reads back up the validation context.
 */
using System.Linq;
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;

namespace SollaRix.Server.Domain.Common.ComposerContents.Validators;

/// <summary>
/// Each rule is registered in the constructor, so validating a script only runs the prepared rule
/// tree.
/// </summary>
public class ComposerContentDtoValidation : AbstractValidator<ComposerScriptContent>
{
    /// <summary>
    /// Step rules are declared inline with ChildRules, so every nested rule's property path stays
    /// relative to the step being validated.
    /// </summary>
    public ComposerContentDtoValidation()
    {
        // A null step list fails here, and RuleForEach below then has no elements to visit.
        RuleFor(composer => composer.Steps)
            .NotNull();

        RuleForEach(composer => composer.Steps)
            .ChildRules(composerStep =>
            {
                // Recording-criteria, bandwidth and current-range rules come first for each step.
                SetupRecordingCriteriaRules(composerStep);

                // A step must carry at least one limit group.
                composerStep.RuleFor(step => step.Limits)
                    .NotNull()
                    .NotEmpty();
                
                // Each group needs a non-empty list of limits and a Then target.
                composerStep.RuleForEach(step => step.Limits)
                    .NotNull()
                    .ChildRules(group =>
                    {
                        group.RuleFor(g => g.Limits)
                            .NotNull()
                            .NotEmpty();

                        group.RuleFor(g => g.Then)
                            .NotNull()
                            .NotEmpty()
                            .ChildRules(then =>
                            {
                                // The jump and loop rules run only when Then names a next step; a
                                // Then without a step skips both.
                                then.When(t => t.Step.HasValue, () =>
                                {
                                    then.RuleFor(t => t.Step)
                                        .NotNull()
                                        .Custom((nextStep, context) =>
                                        {
                                            // The rule needs the whole script, because it checks a
                                            // target against the other steps and not only its own
                                            // values.
                                            var scriptContent = context.GetAncestorWithValueType<ComposerScriptContent>();
                                            // The failure branch also catches a null script: `?.`
                                            // then yields null, and `null != true` is true. For
                                            // example, with steps numbered 1, 2 and 3, a Then.Step
                                            // of 5 matches no StepNumber and gets the message
                                            // below.
                                            if (scriptContent?.Steps.Any(i => i.StepNumber == nextStep) != true)
                                            {
                                                context.AddFailure(context.PropertyPath,
                                                    $"The provided next step number {nextStep} is not in the step list.");
                                            }
                                        });

                                    // A loop count of zero passes; only negative counts fail.
                                    then.RuleFor(t => t.Loops)
                                        .NotNull()
                                        .GreaterThanOrEqualTo(0);
                                });
                            });

                        // Each limit inside a group needs an operator, a value, a logical operator
                        // and a non-empty field name.
                        group.RuleForEach(g => g.Limits)
                            .NotNull()
                            .ChildRules(l =>
                            {
                                l.RuleFor(limit => limit.Operator)
                                    .NotNull();

                                l.RuleFor(limit => limit.Value)
                                    .NotNull();

                                l.RuleFor(limit => limit.LogicalOperator)
                                    .NotNull();

                                l.RuleFor(limit => limit.FieldName)
                                    .NotNull()
                                    .NotEmpty();
                            });
                    });

                // Only these seven configuration types are accepted; any other subtype, or null,
                // fails with this message. Rest and Off configurations get no further rules below.
                composerStep.RuleFor(s => s.TypeConfiguration)
                    .NotNull()
                    .Must(i => i is StepTypeRestConfiguration or StepTypeConstantVoltageConfiguration or
                        StepTypeConstantCurrentConfiguration or StepTypePEISConfiguration or StepTypeGEISConfiguration
                        or StepTypeVoltageScanConfiguration or StepTypeOffConfiguration)
                    .WithMessage("Type of '{PropertyName}' is not known for validation");

                // Each When guard matches one concrete type, so the cast inside its RuleFor is
                // only reached for a configuration of that type.
                composerStep.RuleFor(step => step.TypeConfiguration)
                    .ChildRules(configuration =>
                    {
                        // Constant-voltage and PEIS steps share SetupVoltageSetRules, so both keep
                        // the same ±8 V and ±7 V bounds.
                        configuration.When(configurationWhen => configurationWhen is StepTypeConstantVoltageConfiguration,
                            () =>
                            {
                                configuration.RuleFor(cv =>
                                        ((StepTypeConstantVoltageConfiguration)cv).Voltage)
                                    .NotNull()
                                    .ChildRules(voltageSet => { SetupVoltageSetRules(voltageSet); });
                            });
                        configuration.When(configurationWhen => configurationWhen is StepTypePEISConfiguration,
                            () =>
                            {
                                // The whole configuration is cast and passed on, because PEIS and
                                // GEIS rules cover several of its members, not one.
                                configuration.RuleFor(castedPeis => (StepTypePEISConfiguration)castedPeis)
                                    .ChildRules(peis => { SetupPeisRules(peis); });
                            });
                        configuration.When(configurationWhen => configurationWhen is StepTypeConstantCurrentConfiguration,
                            () =>
                            {
                                configuration.RuleFor(cc =>
                                        ((StepTypeConstantCurrentConfiguration)cc).Current)
                                    .NotNull()
                                    .ChildRules(currentSet => { SetupCurrentSetRules(currentSet); });
                            });
                        configuration.When(configurationWhen => configurationWhen is StepTypeGEISConfiguration,
                            () =>
                            {
                                configuration.RuleFor(castedPeis => (StepTypeGEISConfiguration)castedPeis)
                                    .ChildRules(peis => { SetupGeisRules(peis); });
                            });
                        configuration.When(configurationWhen => configurationWhen is StepTypeVoltageScanConfiguration,
                            () =>
                            {
                                configuration.RuleFor(castedPeis => (StepTypeVoltageScanConfiguration)castedPeis)
                                    .ChildRules(vs => { SetupVoltageScanRules(vs); });
                            });
                    });
            });
    }

    /// <summary>
    /// Checks the voltage-scan configuration; its start voltage reuses the ±8 V and ±7 V bounds
    /// used by set voltages.
    /// </summary>
    private static void SetupVoltageScanRules(InlineValidator<StepTypeVoltageScanConfiguration> vs)
    {
        vs.RuleFor(p => p.VoltageSelection)
            .NotNull();

        vs.RuleFor(p => p.SetUnit)
            .NotNull();

        vs.RuleFor(p => p.StartScanAtVoltage)
            .ChildRules(v => { SetupVoltageRules(v); });

        // Hard bounds: the slew rate must lie within ±100000 mV/s and must not be 0, because the
        // rate may be negative but never zero.
        vs.RuleFor(item => item.SlewRateMilliVoltPerSecond)
            .InclusiveBetween(-100000, 100000)
            .WithMessage(_ => "Slew-rate must be between -100000 mV/s and 100000 mV/s")
            .NotEqual(0)
            .WithMessage(_ => "Slew-rate must not be 0 mV/s")
            .BuildWithError();

        // Narrower bound in its own rule: -500 mV/s passes both rules, while 5000 mV/s passes the
        // hard rule and fails only this one.
        vs.RuleFor(item => item.SlewRateMilliVoltPerSecond)
            .InclusiveBetween(-1000, 1000)
            .WithMessage(_ => "Slew-rate value outside of -1000 mV/s and 1000 mV/s is out of specification")
            .BuildWithWarning();
    }

    /// <summary>
    /// GEIS shares the current-set rules with constant-current steps and the frequency rules with
    /// PEIS.
    /// </summary>
    private static void SetupGeisRules(InlineValidator<StepTypeGEISConfiguration> geis)
    {
        geis.RuleFor(p => p.Current)
            .NotNull()
            .ChildRules(currentSet => { SetupCurrentSetRules(currentSet); });

        // Upper amplitude layers: 110 mA passes the 120 mA limit but fails the 100 mA one; 130 mA
        // fails both.
        geis.RuleFor(v => v.AmplitudeMilliAmpere)
            .LessThanOrEqualTo(120)
            .WithMessage("Amplitude must be less or equal than 120 mA")
            .LessThanOrEqualTo(100)
            .WithMessage("Amplitude above 100 mA is out of specification")
            .BuildWithWarning();

        // Lower amplitude layers: 0.00005 mA fails only the 0.0001 mA check, while a negative
        // amplitude fails both.
        geis.RuleFor(v => v.AmplitudeMilliAmpere)
            .GreaterThanOrEqualTo(0.0001)
            .WithMessage("Amplitude below 0.0001 mA is out of specification")
            .BuildWithWarning()
            .GreaterThanOrEqualTo(0)
            .WithMessage("Amplitude must be greater or equal than 0 mA");

        // The upper bound of 5000 mV is the 5 V named in the message.
        geis.RuleFor(g => g.AmplitudeAdaptionMilliVolt)
            .InclusiveBetween(0.01, 5000)
            .WithMessage("Amplitude adaption must be between 0.01 mV and 5 V");

        geis.RuleFor(v => v.FrequencyScanFromHz)
            .ChildRules(from => { SetupFrequencyScanFromHzRules(from); });

        geis.RuleFor(v => v.FrequencyScanToHz)
            .ChildRules(from => { SetupFrequencyScanToHzRules(from); });

        geis.RuleFor(item => item.FrequencyPerDecadeHz)
            .ChildRules(frequencyPerDecade => { SetupFrequencyPerDecadeRules(frequencyPerDecade); });
    }

    /// <summary>
    /// Same structure as SetupGeisRules, with a voltage set and millivolt amplitudes in place of
    /// the current set and milliampere amplitudes.
    /// </summary>
    private static void SetupPeisRules(InlineValidator<StepTypePEISConfiguration> peis)
    {
        peis.RuleFor(p => p.Voltage)
            .NotNull()
            .ChildRules(voltageSet => { SetupVoltageSetRules(voltageSet); });
        // Layered upper bounds: 6000 mV passes the 7000 mV limit but fails the 5000 mV one.
        peis.RuleFor(v => v.AmplitudeMilliVolts)
            .LessThanOrEqualTo(7000)
            .WithMessage("Amplitude must be less or equal than 7 V")
            .LessThanOrEqualTo(5000)
            .WithMessage("Amplitude above 5 V is out of specification")
            .BuildWithWarning();

        peis.RuleFor(v => v.AmplitudeMilliVolts)
            .GreaterThanOrEqualTo(0.0001)
            .WithMessage("Amplitude below 0.0001 mV is out of specification")
            .BuildWithWarning()
            .GreaterThanOrEqualTo(0)
            .WithMessage("Amplitude must be greater or equal than 0 mV");

        peis.RuleFor(v => v.FrequencyScanFromHz)
            .ChildRules(from => { SetupFrequencyScanFromHzRules(from); });

        peis.RuleFor(v => v.FrequencyScanToHz)
            .ChildRules(from => { SetupFrequencyScanToHzRules(from); });

        peis.RuleFor(item => item.FrequencyPerDecadeHz)
            .ChildRules(frequencyPerDecade => { SetupFrequencyPerDecadeRules(frequencyPerDecade); });
    }

    /// <summary>
    /// The start frequency gets hard bounds only, from 0.00001 Hz to 100000 Hz, with no separate
    /// specification layer.
    /// </summary>
    private static void SetupFrequencyScanFromHzRules(InlineValidator<double> from)
    {
        from.RuleFor(v => v)
            .GreaterThanOrEqualTo(0.00001)
            .WithMessage("Start frequency must be greater or equal than 0.00001 Hz");

        from.RuleFor(v => v)
            .LessThanOrEqualTo(100000)
            .WithMessage("Start frequency must be less or equal than 100000 Hz");
    }

    /// <summary>
    /// The end frequency has a lower hard ceiling than the start frequency: 62500 Hz instead of
    /// 100000 Hz. For example, 20000 Hz passes the 62500 Hz rule and fails only the 10000 Hz one.
    /// </summary>
    private static void SetupFrequencyScanToHzRules(InlineValidator<double> to)
    {
        to.RuleFor(item => item)
            .GreaterThanOrEqualTo(0.00001)
            .WithMessage(_ => "End frequency must be greater or equal than 0.00001 Hz")
            .BuildWithError();

        to.RuleFor(item => item)
            .LessThanOrEqualTo(62500)
            .WithMessage(_ => "End frequency must be less or equal than 62500 Hz")
            .BuildWithError();

        to.RuleFor(item => item)
            .LessThanOrEqualTo(10000)
            .WithMessage(_ => "End frequency above 10000 Hz is out of specification")
            .BuildWithWarning();
    }

    /// <summary>
    /// Points per decade: 150 passes the 0 to 10000 hard range but falls outside the 1 to 100
    /// specification range; 0 is likewise allowed by the first range and not by the second.
    /// </summary>
    private static void SetupFrequencyPerDecadeRules(InlineValidator<double> frequencyPerDecade)
    {
        frequencyPerDecade.RuleFor(item => item)
            .NotNull();

        frequencyPerDecade.RuleFor(item => item)
            .InclusiveBetween(0, 10000)
            .WithMessage(_ => "Freq. decade must be between 0 and 10000.")
            .BuildWithError();

        frequencyPerDecade.RuleFor(item => item)
            .InclusiveBetween(1, 100)
            .WithMessage(_ => "Freq. decade not between 1 and 100 is out of specification.")
            .BuildWithWarning();
    }

    /// <summary>
    /// Shared by constant-voltage and PEIS steps; the numeric voltage goes through
    /// SetupVoltageRules.
    /// </summary>
    private static void SetupVoltageSetRules(InlineValidator<VoltageSet> voltageSet)
    {
        voltageSet.RuleFor(v => v.VoltageSelection)
            .NotNull();
        voltageSet.RuleFor(v => v.SetUnit)
            .NotNull();
        voltageSet.RuleFor(v => v.Voltage)
            .ChildRules(v => { SetupVoltageRules(v); });
    }

    /// <summary>
    /// The four rules are independent, so a value is tested against every bound: 7.5 V passes the 8
    /// V limit and fails only the 7 V one, while 9 V fails both upper checks.
    /// </summary>
    private static void SetupVoltageRules(InlineValidator<double> voltageValue)
    {
        voltageValue.RuleFor(v => v).LessThanOrEqualTo(8)
            .WithMessage("No value above 8 V allowed for potentiostatic step");
        voltageValue.RuleFor(v => v).LessThanOrEqualTo(7)
            .WithMessage("Value above 7 V is out of specification")
            .BuildWithWarning();
        voltageValue.RuleFor(v => v).GreaterThanOrEqualTo(-7)
            .WithMessage("Value below -7 V is out of specification")
            .BuildWithWarning();
        voltageValue.RuleFor(v => v).GreaterThanOrEqualTo(-8)
            .WithMessage("No value below -8 V allowed for potentiostatic step");
    }

    /// <summary>
    /// Symmetric layers for current: hard limits at ±120 mA, specification limits at ±100 mA. For
    /// example, -110 mA fails only the -100 mA check.
    /// </summary>
    private static void SetupCurrentSetRules(InlineValidator<CurrentSet> currentSet)
    {
        currentSet.RuleFor(v => v.CurrentSelection)
            .NotNull();
        currentSet.RuleFor(v => v.SetUnit)
            .NotNull();
        currentSet.RuleFor(v => v.CurrentMilliAmpere)
            .LessThanOrEqualTo(120)
            .WithMessage("No positive value above 120 mA allowed for galvanostatic step");
        currentSet.RuleFor(v => v.CurrentMilliAmpere)
            .LessThanOrEqualTo(100)
            .WithMessage("Value above 100 mA is out of specification")
            .BuildWithWarning();
        currentSet.RuleFor(v => v.CurrentMilliAmpere)
            .GreaterThanOrEqualTo(-100)
            .WithMessage("Value below -100 mA is out of specification")
            .BuildWithWarning();
        currentSet.RuleFor(v => v.CurrentMilliAmpere)
            .GreaterThanOrEqualTo(-120)
            .WithMessage("No negative value below -120 mA allowed for galvanostatic step");
    }

    /// <summary>
    /// A null StepRecordingCriteria object is reported by the first rule, and the member rules
    /// run only when it is set.
    /// </summary>
    private static void SetupRecordingCriteriaRules(InlineValidator<ComposerStep> step)
    {
        step.RuleFor(s => s.StepRecordingCriteria)
            .NotNull();

        // The member rules below read s.StepRecordingCriteria.X, so without this guard a null
        // criteria object would be dereferenced instead of being reported once by the NotNull rule
        // above.
        step.When(s => s.StepRecordingCriteria != null, () => {
        step.RuleFor(s => s.StepRecordingCriteria.DeltaTimeSeconds)
            .NotNull()
            .GreaterThanOrEqualTo(0.1)
            .WithMessage(_ => "Δt below 0.1 may produce large amounts of data")
            .BuildWithWarning();

        // Δt has two layers: 0.05 s passes this 0.01 s limit but fails the 0.1 s rule above, while
        // 0.005 s fails both.
        step.RuleFor(s => s.StepRecordingCriteria.DeltaTimeSeconds)
            .NotNull()
            .GreaterThanOrEqualTo(0.01)
            .WithMessage(_ => "Δt must be greater or equal than 0.01");

        // Δi must lie in (0, 99999] mA and has no specification layer, unlike the three voltage
        // deltas that follow.
        step.RuleFor(item => item.StepRecordingCriteria.DeltaIMilliAmpere)
            .LessThanOrEqualTo(99999)
            .WithMessage(_ => "Δi must not be above 99999 mA")
            .BuildWithError();

        step.RuleFor(item => item.StepRecordingCriteria.DeltaIMilliAmpere)
            .GreaterThan(0)
            .WithMessage(_ => "Δi must not be 0 mA and below")
            .BuildWithError();

        step.RuleFor(item => item.StepRecordingCriteria.DeltaV12MilliVolt)
            .LessThanOrEqualTo(99999)
            .WithMessage(_ => "ΔV12 must not be above 99999 mV")
            .BuildWithError();

        step.RuleFor(item => item.StepRecordingCriteria.DeltaV12MilliVolt)
            .GreaterThan(0)
            .WithMessage(_ => "ΔV12 must not be 0 mV and below")
            .BuildWithError();

        // Each voltage delta (ΔV12, ΔV1R, ΔV2R) has the same pattern: hard range (0, 99999] mV
        // plus a 0.1 mV specification floor, so 0.05 mV fails only this rule.
        step.RuleFor(item => item.StepRecordingCriteria.DeltaV12MilliVolt)
            .GreaterThanOrEqualTo(0.1)
            .WithMessage(_ => "ΔV12 below 0.1 mV is out of specification")
            .BuildWithWarning();

        step.RuleFor(item => item.StepRecordingCriteria.DeltaV1RMilliVolt)
            .LessThanOrEqualTo(99999)
            .WithMessage(_ => "ΔV1R must not be above 99999 mV")
            .BuildWithError();

        step.RuleFor(item => item.StepRecordingCriteria.DeltaV1RMilliVolt)
            .GreaterThan(0)
            .WithMessage(_ => "ΔV1R must not be 0 mV and below")
            .BuildWithError();

        step.RuleFor(item => item.StepRecordingCriteria.DeltaV1RMilliVolt)
            .GreaterThanOrEqualTo(0.1)
            .WithMessage(_ => "ΔV1R below 0.1 mV is out of specification")
            .BuildWithWarning();

        step.RuleFor(item => item.StepRecordingCriteria.DeltaV2RMilliVolt)
            .LessThanOrEqualTo(99999)
            .WithMessage(_ => "ΔV2R must not be above 99999 mV")
            .BuildWithError();

        step.RuleFor(item => item.StepRecordingCriteria.DeltaV2RMilliVolt)
            .GreaterThan(0)
            .WithMessage(_ => "ΔV2R must not be 0 mV and below")
            .BuildWithError();

        step.RuleFor(item => item.StepRecordingCriteria.DeltaV2RMilliVolt)
            .GreaterThanOrEqualTo(0.1)
            .WithMessage(_ => "ΔV2R below 0.1 mV is out of specification")
            .BuildWithWarning();
        });

        // Bandwidth and current range sit outside the When block, so they are checked even when
        // the recording criteria are null.
        step.RuleFor(item => item.Bandwidth)
            .NotNull();

        step.RuleFor(item => item.CurrentRange)
            .NotNull();
    }
}
