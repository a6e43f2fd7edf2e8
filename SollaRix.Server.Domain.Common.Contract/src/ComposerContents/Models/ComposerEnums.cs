/*
 * Gives each alias the number of its main member, so every spelling stands for the same value.
 * ToString and Enum.GetName may return any name of a value that has aliases, so compare values
 * rather than names.
 */
namespace SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;

// The screens and the Lua generator name the same members differently; the second names are
// aliases of the first.

public enum ComposerLimitOperator
{
    GreaterThan,
    LessThan,
    /// <summary>
    /// Equal_True is 0, the same value as GreaterThan.
    /// </summary>
    Equal_True = GreaterThan,
}

public enum ComposerLimitLogicalOperator
{
    And,
    Or,
    LimitsIfTrue = And,
}

public enum ComposerStepRangeBandwidth
{
    Fast,
    Medium,
    Slow,
    /// <summary>
    /// Medium_1_ms is 1 like Medium, and Low_10_ms is 2 like Slow.
    /// </summary>
    Medium_1_ms = Medium,
    Low_10_ms = Slow,
}

public enum ComposerStepRangeCurrentRange
{
    Auto,
    HundredMicroAmps,
    OneMilliAmp,
    TenMilliAmps,
    HundredMilliAmps,
}

/// <summary>
/// Which voltage is set and which current flows.
/// </summary>
public enum VoltageSelection
{
    I12_V12,
    I12_V1R,
    I1R_V1R,
    I12_V2R,
    I2R_V2R,
    /// <summary>
    /// BipotentiostatV12, V12_I12 and WorkingElectrodeVs4 all equal I12_V12, which is 0.
    /// </summary>
    BipotentiostatV12 = I12_V12,
    V12_I12 = I12_V12,
    WorkingElectrodeVs4 = I12_V12,
    PotentiostatV1 = I12_V1R,
    V1R_I12 = I12_V1R,
    GalvanoVReference1R = I1R_V1R,
    V1R_I1R = I1R_V1R,
    PotentiostatV2 = I12_V2R,
    V2R_I12 = I12_V2R,
    GalvanoVReference2R = I2R_V2R,
    V2R_I2R = I2R_V2R,
}

public enum VoltageSetUnit
{
    Absolute,
    Relative,
    CRate,
    V = Absolute,
    VoltRelative = Relative,
}

public enum CurrentSelection
{
    I12,
    I1,
    I2,
    BipotentiostatI12 = I12,
    WorkingElectrode = I12,
    OneCurrent = I12,
    I1R = I1,
    GalvanoIReference1R = I1,
    TwoCurrent = I1,
    I2R = I2,
    GalvanoIReference2R = I2,
    ThreeCurrent = I2,
}

public enum CurrentSetUnit
{
    Absolute,
    Relative,
    PerMass1,
    PerMass2,
    CRate,
    MilliAmpere = Absolute,
}

public enum AmplitudeAdaptionSelection
{
    None,
    AdaptV12,
    AdaptV1R,
    AdaptV2R,
    Off = None,
    Normal = AdaptV12,
    CurrentAdaption = AdaptV12,
    OnRealPart = AdaptV1R,
    OnImaginaryPart = AdaptV2R,
}
