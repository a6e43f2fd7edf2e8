/*
 * Extension methods that reset a ComposerStep to a default setup for each step kind (rest, voltage
 * scan, PEIS, GEIS, constant voltage, constant current), build step labels and short descriptions,
 * renumber step lists, and filter validation reason messages by context path. Each SetDefault
 * method replaces the type configuration, recording criteria, bandwidth, current range and limits
 * outright rather than merging them. Each one ends by calling SetDefaultLimits with its own field
 * name. The indexed GetMessagesFor overload builds a path such as "steps[2].Voltage" and hands it
 * to the string overload, which does the actual filtering.
 */
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Reasons.Dtos;

namespace SollaRix.Server.WebUi.Extensions;

public static class ComposerExtensions
{
    /// <summary>
    /// This is the only SetDefault method that returns the step, so a call can be chained or used
    /// inline. The others return void.
    /// </summary>
    public static ComposerStep SetDefaultRest(this ComposerStep step)
    {
        // Assigning new configuration and criteria objects drops whatever the step held before, so
        // settings from a previously chosen step kind do not carry over.
        step.TypeConfiguration = new StepTypeRestConfiguration();
        step.StepRecordingCriteria = new ComposerStepRecordingCriteria();
        step.Bandwidth = ComposerStepRangeBandwidth.Medium_1_ms;
        step.CurrentRange = ComposerStepRangeCurrentRange.Auto;

        step.StepRecordingCriteria.DeltaV12MilliVolt = 1;
        step.StepRecordingCriteria.DeltaV1RMilliVolt = 1;
        step.StepRecordingCriteria.DeltaV2RMilliVolt = 1;
        // The current delta here is 99999 mA, against 0.010 mA in the voltage scan, constant
        // voltage and constant current defaults. The three voltage deltas stay at 1 mV and the
        // time delta at 600 s.
        step.StepRecordingCriteria.DeltaIMilliAmpere = 99999;
        step.StepRecordingCriteria.DeltaTimeSeconds = 600;
        
        // Rest uses "step_t" as its limit field. Voltage scan and constant current use "V12", and
        // both impedance kinds use "EIS_finished".
        SetDefaultLimits(step, fieldName: "step_t");
        return step;
    }
    
    public static void SetDefaultVs(this ComposerStep step)
    {
        step.TypeConfiguration = new StepTypeVoltageScanConfiguration()
        {
            SetUnit = VoltageSetUnit.V,
            SlewRateMilliVoltPerSecond = 1.0,
            VoltageSelection = VoltageSelection.WorkingElectrodeVs4,
            StartScanAtVoltage = 0
        };
        step.StepRecordingCriteria = new ComposerStepRecordingCriteria();
        step.Bandwidth = ComposerStepRangeBandwidth.Low_10_ms;
        step.CurrentRange = ComposerStepRangeCurrentRange.Auto;

        step.StepRecordingCriteria.DeltaV12MilliVolt = 1;
        step.StepRecordingCriteria.DeltaV1RMilliVolt = 1;
        step.StepRecordingCriteria.DeltaV2RMilliVolt = 1;
        // The current delta of 0.010 mA matches the constant voltage and constant current
        // defaults. Rest and both impedance kinds use 99999 instead.
        step.StepRecordingCriteria.DeltaIMilliAmpere = 0.010;
        step.StepRecordingCriteria.DeltaTimeSeconds = 600;
        
        SetDefaultLimits(step, fieldName: "V12");
    }
    
    public static void SetDefaultPeis(this ComposerStep step)
    {
        // This sets a 10 mV amplitude and scans from 100000 Hz down to 0.1 Hz with a
        // FrequencyPerDecadeHz value of 6. GEIS uses the same frequency values.
        step.TypeConfiguration = new StepTypePEISConfiguration()
        {
            Voltage = new VoltageSet()
            {
                Voltage = 0,
                SetUnit = VoltageSetUnit.V,
                VoltageSelection = VoltageSelection.WorkingElectrodeVs4,
            },
            AmplitudeMilliVolts = 10,
            FrequencyScanFromHz = 100000,
            FrequencyScanToHz = 0.1,
            FrequencyPerDecadeHz = 6
        };
        step.StepRecordingCriteria = new ComposerStepRecordingCriteria();
        step.Bandwidth = ComposerStepRangeBandwidth.Low_10_ms;
        step.CurrentRange = ComposerStepRangeCurrentRange.Auto;

        // For both impedance kinds, all four delta values are 99999. DeltaTimeSeconds keeps the
        // same 600 s as every other default.
        step.StepRecordingCriteria.DeltaV12MilliVolt = 99999.0;
        step.StepRecordingCriteria.DeltaV1RMilliVolt = 99999.0;
        step.StepRecordingCriteria.DeltaV2RMilliVolt = 99999.0;
        step.StepRecordingCriteria.DeltaIMilliAmpere = 99999.0;
        step.StepRecordingCriteria.DeltaTimeSeconds = 600;
        
        SetDefaultLimits(step, fieldName: "EIS_finished");
    }
    
    public static void SetDefaultGeis(this ComposerStep step)
    {
        // The DC current unit is CurrentSetUnit.CRate here, whereas the constant current default
        // uses MilliAmpere.
        step.TypeConfiguration = new StepTypeGEISConfiguration()
        {
            Current = new CurrentSet()
            {
                CurrentMilliAmpere = 0,
                SetUnit = CurrentSetUnit.CRate,
                CurrentSelection = CurrentSelection.WorkingElectrode,
            },
            AmplitudeMilliAmpere = 1,
            AmplitudeAdaptionSelection = AmplitudeAdaptionSelection.CurrentAdaption,
            AmplitudeAdaptionMilliVolt = 10,
            FrequencyScanFromHz = 100000,
            FrequencyScanToHz = 0.1,
            FrequencyPerDecadeHz = 6
        };
        step.StepRecordingCriteria = new ComposerStepRecordingCriteria();
        step.Bandwidth = ComposerStepRangeBandwidth.Low_10_ms;
        step.CurrentRange = ComposerStepRangeCurrentRange.Auto;

        step.StepRecordingCriteria.DeltaV12MilliVolt = 99999.0;
        step.StepRecordingCriteria.DeltaV1RMilliVolt = 99999.0;
        step.StepRecordingCriteria.DeltaV2RMilliVolt = 99999.0;
        step.StepRecordingCriteria.DeltaIMilliAmpere = 99999.0;
        step.StepRecordingCriteria.DeltaTimeSeconds = 600;
        
        SetDefaultLimits(step, fieldName: "EIS_finished");
    }
    
    public static void SetDefaultCv(this ComposerStep step)
    {
        step.TypeConfiguration = new StepTypeConstantVoltageConfiguration
        {
            Voltage = new VoltageSet()
            {
                Voltage = 0,
                SetUnit = VoltageSetUnit.V,
                VoltageSelection = VoltageSelection.WorkingElectrodeVs4,
            }
        };
        step.StepRecordingCriteria = new ComposerStepRecordingCriteria();
        step.Bandwidth = ComposerStepRangeBandwidth.Low_10_ms;
        step.CurrentRange = ComposerStepRangeCurrentRange.Auto;

        step.StepRecordingCriteria.DeltaV12MilliVolt = 1;
        step.StepRecordingCriteria.DeltaV1RMilliVolt = 1;
        step.StepRecordingCriteria.DeltaV2RMilliVolt = 1;
        step.StepRecordingCriteria.DeltaIMilliAmpere = 0.010;
        step.StepRecordingCriteria.DeltaTimeSeconds = 600;
        
        SetDefaultLimits(step, fieldName: "step_t");
    }
    
    public static void SetDefaultCc(this ComposerStep step)
    {
        step.TypeConfiguration = new StepTypeConstantCurrentConfiguration()
        {
            Current = new CurrentSet()
            {
                CurrentMilliAmpere = 0,
                SetUnit = CurrentSetUnit.MilliAmpere,
                CurrentSelection = CurrentSelection.WorkingElectrode
            }
        };
        step.StepRecordingCriteria = new ComposerStepRecordingCriteria();
        step.Bandwidth = ComposerStepRangeBandwidth.Low_10_ms;
        step.CurrentRange = ComposerStepRangeCurrentRange.Auto;

        step.StepRecordingCriteria.DeltaV12MilliVolt = 1;
        step.StepRecordingCriteria.DeltaV1RMilliVolt = 1;
        step.StepRecordingCriteria.DeltaV2RMilliVolt = 1;
        step.StepRecordingCriteria.DeltaIMilliAmpere = 0.010;
        step.StepRecordingCriteria.DeltaTimeSeconds = 600;
        
        SetDefaultLimits(step, fieldName: "V12");
    }
    
    /// <summary>
    /// Replaces step.Limits with a single group holding a single limit: the given field compared
    /// with Equal_True under LimitsIfTrue, and a Then block with Loops = 2. Any limits the step
    /// already had are discarded.
    /// </summary>
    private static void SetDefaultLimits(ComposerStep step, string fieldName = "step_t")
    {
        step.Limits = [
            new ComposerLimitGroup
            {
                Limits = [
                    new ComposerLimit()
                    {
                        LogicalOperator = ComposerLimitLogicalOperator.LimitsIfTrue,
                        FieldName = fieldName,
                        Operator = ComposerLimitOperator.Equal_True
                    }
                ],
                Then = new ComposerLimitGroupThen
                {
                    Loops = 2
                }
            }
        ];
    }
    
    /// <summary>
    /// For StepNumber 30, this gives "[30]", and ToStepName gives "Step [30]".
    /// </summary>
    public static string ToStepNumber(this ComposerStep step) => $"[{step.StepNumber}]";
    public static string ToStepName(this ComposerStep step) => "Step " + ToStepNumber(step);

    /// <summary>
    /// Numbers the steps in list order as 10, 20, 30 and so on, by changing each step object in
    /// place. The returned array holds those same step objects, so the caller's list is renumbered
    /// as well. An empty list gives an empty array.
    /// </summary>
    public static ComposerStep[] RecalculateIndices(this List<ComposerStep> stepList)
    {
        var idx = 0;
        foreach (var step in stepList)
        {
            idx += 10;
            step.StepNumber = idx;
        }
        
        return stepList.ToArray();
    }
    
    /// <summary>
    /// The type patterns do not match null, so a null configuration or any unlisted configuration
    /// type falls through to the empty string.
    /// </summary>
    public static string ToShortStepType(this IStepTypeConfiguration config) => config switch
    {
        StepTypeConstantCurrentConfiguration => "CC",
        StepTypeConstantVoltageConfiguration => "CV",
        StepTypeGEISConfiguration => "GEIS",
        StepTypePEISConfiguration => "PEIS",
        StepTypeRestConfiguration => "Rest",
        StepTypeVoltageScanConfiguration => "VS",
        _ => ""
    };
    
    /// <summary>
    /// For a constant current step with 5 mA on the working electrode, this produces the
    /// selection's description text, then " = 5 ", then the unit's description text. Rest has no
    /// case here and yields "".
    /// </summary>
    public static string ToShortDescription(this IStepTypeConfiguration config) => config switch
    {
        StepTypeConstantCurrentConfiguration cc =>
            $"{cc.Current.CurrentSelection.ToDescriptionString()} = {cc.Current.CurrentMilliAmpere} {cc.Current.SetUnit.ToDescriptionString()}",
        
        StepTypeConstantVoltageConfiguration cv =>
            $"{cv.Voltage.VoltageSelection.ToDescriptionString()} = {cv.Voltage.Voltage} {cv.Voltage.SetUnit.ToDescriptionString()}",
        
        StepTypeGEISConfiguration geis =>
            $"on {geis.Current.CurrentSelection.ToDescriptionString()} with {geis.AmplitudeMilliAmpere} mA",
        
        StepTypePEISConfiguration peis =>
            $"on {peis.Voltage.VoltageSelection.ToDescriptionString()} with {peis.AmplitudeMilliVolts} mV",

        StepTypeVoltageScanConfiguration vs =>
            $"scan {vs.VoltageSelection.ToDescriptionString()} with {vs.SlewRateMilliVoltPerSecond} mV/s",
        
        _ => ""
    };
    
    /// <summary>
    /// Gets all reason messages for a given object identifier and index by propertyName or all properties if propertyName is set to empty string.
    /// </summary>
    public static ReasonMessagesDto[] GetMessagesFor(this ReasonMessagesDto[]? messages, string arrayIdentifier, int index, string propertyName = "")
    {
        var result = new List<ReasonMessagesDto>();

        // The dot is added only when a property is given. So ("steps", 2, "Voltage") becomes
        // "steps[2].Voltage", while ("steps", 2, "") becomes "steps[2]", which matches every
        // property of that element.
        propertyName = string.IsNullOrEmpty(propertyName) ? "" : "." + propertyName; 
        
        // Null messages are passed through as-is, because the string overload treats null as an
        // empty array. The closing bracket in the path keeps index 2 from matching "steps[20]".
        result.AddRange(messages.GetMessagesFor($"{arrayIdentifier}[{index}]{propertyName}"));

        return result.ToArray();
    }

    /// <summary>
    /// Gets all reason messages for a given object identifier and propertyName.
    /// </summary>
    public static ReasonMessagesDto[] GetMessagesFor(this ReasonMessagesDto[]? messages, string propertyName)
    {
        var result = new List<ReasonMessagesDto>();
        
        // The match is a case-sensitive substring test on Context, not an exact match. A path like
        // "steps[2].Volt" also matches "steps[2].Voltage", and an empty path matches every message
        // whose Context is not null. Messages with a null Context are always excluded.
        result.AddRange((messages ?? []).Where(message => message.Context?.Contains(propertyName) ?? false));

        return result.ToArray();
    }

    public static string? GetHighestSeverity(this ReasonMessagesDto[]? messages)
    {
        // A null array gives null. An empty array also gives null, because MaxBy returns null for
        // an empty sequence and the ?. on the next line stops there.
        if (messages == null) return null;
        
        var highestSeverity = messages.MaxBy(m => m.Severity);
        
        // The chosen message is the one with the largest Severity, and its Severity text is
        // lower-cased, so a value named Error comes back as "error".
        return highestSeverity?.Severity.ToString().ToLowerInvariant();
    }
    
}
