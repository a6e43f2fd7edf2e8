/*
 * Maps composer step, limit, connection and range models to the short text tokens used when
 * building Lua scripts. Each method is a switch from one model value to a fixed string, and any
 * value without an arm throws NotSupportedException instead of producing a token. ToLuaComparison
 * builds on the others: it joins a Lua field expression, the operator from ToLuaComparator, and a
 * number scaled and formatted through SiUnitExtensions.
 */
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;

namespace SollaRix.Server.Domain.Scripts.ComposerContents.ComposerLuaGenerators;

public static class LuaGenerationExtensions
{
    /// <summary>
    /// Picks the token by the runtime type of the configuration. The explicit null arm must come
    /// before the discard arm, because the discard arm calls configuration.GetType(), which would
    /// raise a NullReferenceException on null instead of the ArgumentNullException thrown here.
    /// </summary>
    public static string ToLuaStepType(this IStepTypeConfiguration configuration)
    {
        return configuration switch
        {
            StepTypeConstantCurrentConfiguration => "CC",
            StepTypeConstantVoltageConfiguration => "CV",
            StepTypeGEISConfiguration => "GEIS",
            StepTypeOffConfiguration => "OFF",
            StepTypeRestConfiguration => "Rest",
            StepTypePEISConfiguration => "PEIS",
            StepTypeVoltageScanConfiguration => "VS",
            null => throw new ArgumentNullException(),
            _ => throw new NotSupportedException($"Type not supported for lua generation: {configuration.GetType().Name}")
        };
    }

    /// <summary>
    /// Only And and Or have tokens; any other value, such as an undefined cast integer, throws.
    /// </summary>
    public static string ToLuaLogicalOperator(this ComposerLimitLogicalOperator logicalOperator)
    {
        return logicalOperator switch
        {
            ComposerLimitLogicalOperator.And => "and",
            ComposerLimitLogicalOperator.Or => "or",
            _ => throw new NotSupportedException($"Type not supported for lua generation: {logicalOperator.GetType().Name}")
        };
    }
    
    /// <summary>
    /// Only GreaterThan and LessThan have Lua operators, so a limit with any other operator fails
    /// when ToLuaComparison formats it.
    /// </summary>
    public static string ToLuaComparator(this ComposerLimitOperator logicalOperator)
    {
        return logicalOperator switch
        {
            ComposerLimitOperator.GreaterThan => ">",
            ComposerLimitOperator.LessThan => "<",
            _ => throw new NotSupportedException($"Type not supported for lua generation: {logicalOperator.GetType().Name}")
        };
    }
    
    /// <summary>
    /// The single-side selections gain an R suffix in the token, so I1 becomes "i1R" and I2 becomes
    /// "i2R", while I12 stays "i12".
    /// </summary>
    public static string ToLuaConnectionMode(this CurrentSelection selection)
    {
        return selection switch
        {
            CurrentSelection.I12 => "i12",
            CurrentSelection.I1 => "i1R",
            CurrentSelection.I2 => "i2R",
            _ => throw new NotSupportedException($"Current election not supported: {selection}")
        };
    }
    
    /// <summary>
    /// Fixed ranges become current strings with their unit, for example HundredMicroAmps becomes
    /// "0.1mA"; Auto becomes "auto".
    /// </summary>
    public static string ToLuaRange(this ComposerStepRangeCurrentRange selection)
    {
        return selection switch
        {
            ComposerStepRangeCurrentRange.Auto => "auto",
            ComposerStepRangeCurrentRange.HundredMicroAmps => "0.1mA",
            ComposerStepRangeCurrentRange.OneMilliAmp => "1mA",
            ComposerStepRangeCurrentRange.TenMilliAmps => "10mA",
            ComposerStepRangeCurrentRange.HundredMilliAmps => "100mA",
            _ => throw new NotSupportedException($"Recording criteria range not supported: {selection}")
        };
    }
    
    /// <summary>
    /// Each bandwidth maps to its lower-case name; unmapped values throw.
    /// </summary>
    public static string ToLuaBandwidth(this ComposerStepRangeBandwidth selection)
    {
        return selection switch
        {
            ComposerStepRangeBandwidth.Fast => "fast",
            ComposerStepRangeBandwidth.Medium => "medium",
            ComposerStepRangeBandwidth.Slow => "slow",
             _ => throw new NotSupportedException($"Recording criteria bandwidth not supported: {selection}")
        };
    }

    /// <summary>
    /// Yields a charge or discharge suffix only for C-rate setpoints, chosen by sign: -0.5 gives
    /// "d" and 2 gives "c". Zero, NaN (which matches neither relational pattern) and every other
    /// set unit give an empty string.
    /// </summary>
    public static string ToLuaChargeDischarge(this VoltageSet voltage)
    {
        if (voltage.SetUnit != VoltageSetUnit.CRate) return string.Empty;
        return voltage.Voltage switch
        {
            < 0.0 => "d",
            > 0.0 => "c",
            _ => string.Empty
        };
    }
    
    /// <summary>
    /// Each voltage selection maps to its own token; the single-side current parts keep the R
    /// suffix, as in I1R_V1R becoming "i1R_V1R".
    /// </summary>
    public static string ToLuaConnectionMode(this VoltageSelection selection)
    {
        return selection switch
        {
            VoltageSelection.I12_V12 => "i12_V12",
            VoltageSelection.I12_V1R => "i12_V1R",
            VoltageSelection.I1R_V1R => "i1R_V1R",
            VoltageSelection.I12_V2R => "i12_V2R",
            VoltageSelection.I2R_V2R => "i2R_V2R",
             _ => throw new NotSupportedException($"Voltage selection not supported: {selection}")
        };
    }

    /// <summary>
    /// Builds one Lua comparison from a limit. Current fields and Pressure are treated as milli
    /// values and divided by 1000, Dilation as micro values divided by 1,000,000, and all other
    /// fields pass their value unscaled. Absolute-value fields become math.abs(...) or a
    /// precomputed name such as dV12_dt_abs or EIS_Z12_mag. For example, FieldName "|i12|",
    /// LessThan and 250 give "math.abs(i12) &lt; 0.25". An unknown field name falls to the last arm
    /// and is written into the Lua as it stands.
    /// </summary>
    public static string ToLuaComparison(this ComposerLimit limit)
    {
        return limit?.FieldName switch
        {
            "i" => $"{limit.FieldName} {limit.Operator.ToLuaComparator()} {limit.Value.FromMilliToSi().ToLuaNumberString()}",
            "i12" => $"{limit.FieldName} {limit.Operator.ToLuaComparator()} {limit.Value.FromMilliToSi().ToLuaNumberString()}",
            "i1R" => $"{limit.FieldName} {limit.Operator.ToLuaComparator()} {limit.Value.FromMilliToSi().ToLuaNumberString()}",
            "i2R" => $"{limit.FieldName} {limit.Operator.ToLuaComparator()} {limit.Value.FromMilliToSi().ToLuaNumberString()}",
            "|i12|" => $"math.abs(i12) {limit.Operator.ToLuaComparator()} {limit.Value.FromMilliToSi().ToLuaNumberString()}",
            "|i1R|" => $"math.abs(i1R) {limit.Operator.ToLuaComparator()} {limit.Value.FromMilliToSi().ToLuaNumberString()}",
            "|i2R|" => $"math.abs(i2R) {limit.Operator.ToLuaComparator()} {limit.Value.FromMilliToSi().ToLuaNumberString()}",
            "|dV12/dt|" => $"dV12_dt_abs {limit.Operator.ToLuaComparator()} {limit.Value.ToLuaNumberString()}",
            "|dV1R/dt|" => $"dV1R_dt_abs {limit.Operator.ToLuaComparator()} {limit.Value.ToLuaNumberString()}",
            "|dV2R/dt|" => $"dV2R_dt_abs {limit.Operator.ToLuaComparator()} {limit.Value.ToLuaNumberString()}",
            "|Qstep|" => $"Qstep_abs {limit.Operator.ToLuaComparator()} {limit.Value.ToLuaNumberString()}",
            "|Qcd|" => $"Qcd_abs {limit.Operator.ToLuaComparator()} {limit.Value.ToLuaNumberString()}",
            "|Z12|" => $"EIS_Z12_mag {limit.Operator.ToLuaComparator()} {limit.Value.ToLuaNumberString()}",
            "|Z1|" => $"EIS_Z1_mag {limit.Operator.ToLuaComparator()} {limit.Value.ToLuaNumberString()}",
            "|Z2|" => $"EIS_Z2_mag {limit.Operator.ToLuaComparator()} {limit.Value.ToLuaNumberString()}",
            "|ZR|" => $"EIS_ZR_mag {limit.Operator.ToLuaComparator()} {limit.Value.ToLuaNumberString()}",
            "Pressure" => $"{limit.FieldName} {limit.Operator.ToLuaComparator()} {limit.Value.FromMilliToSi().ToLuaNumberString()}",
            "Dilation" => $"{limit.FieldName} {limit.Operator.ToLuaComparator()} {limit.Value.FromMicroToSi().ToLuaNumberString()}",
            _ => $"{limit.FieldName} {limit.Operator.ToLuaComparator()} {limit.Value.ToLuaNumberString()}"
        };
    }
}
