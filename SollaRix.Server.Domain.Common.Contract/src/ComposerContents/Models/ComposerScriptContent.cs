using System.Text.Json.Serialization;
using SollaRix.Server.Domain.Common.Contract.Scripts;

namespace SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;

/// <summary>
/// Content of a composer script: the safety limits and the steps, converted to Lua when run.
/// </summary>
public record ComposerScriptContent : IScriptContent
{
    public ComposerSafetyLimits SafetyLimits { get; set; } = new();

    public ComposerStep[] Steps { get; set; } = [];
}

public record ComposerSafetyLimits
{
    public double MinLimitV12 { get; set; }

    public double MaxLimitV12 { get; set; }

    public double LimitMilliI { get; set; }
}

public record ComposerStep
{
    public int StepNumber { get; set; }

    public IStepTypeConfiguration TypeConfiguration { get; set; } = default!;

    public ComposerStepRecordingCriteria StepRecordingCriteria { get; set; } = new();

    public ComposerStepRangeBandwidth Bandwidth { get; set; }

    public ComposerStepRangeCurrentRange CurrentRange { get; set; }

    public ComposerLimitGroup[] Limits { get; set; } = [];
}

/// <summary>
/// Values are in mV, mA and s as their names say.
/// </summary>
public record ComposerStepRecordingCriteria
{
    public double DeltaTimeSeconds { get; set; }

    public double DeltaIMilliAmpere { get; set; }

    public double DeltaV12MilliVolt { get; set; }

    public double DeltaV1RMilliVolt { get; set; }

    public double DeltaV2RMilliVolt { get; set; }
}

/// <summary>
/// The limits of a group are joined by their logical operators; when they hold, Then decides where
/// the script goes on.
/// </summary>
public record ComposerLimitGroup
{
    public ComposerLimit[] Limits { get; set; } = [];

    public ComposerLimitGroupThen? Then { get; set; }
}

public record ComposerLimitGroupThen
{
    public int Loops { get; set; }

    public int? Step { get; set; }
}

public record ComposerLimit
{
    public ComposerLimitLogicalOperator LogicalOperator { get; set; }

    public string FieldName { get; set; } = string.Empty;

    public ComposerLimitOperator Operator { get; set; }

    public double Value { get; set; }
}

[JsonPolymorphic(TypeDiscriminatorPropertyName = "_t")]
[JsonDerivedType(typeof(StepTypeRestConfiguration), "rest")]
[JsonDerivedType(typeof(StepTypeOffConfiguration), "off")]
[JsonDerivedType(typeof(StepTypeConstantCurrentConfiguration), "cc")]
[JsonDerivedType(typeof(StepTypeConstantVoltageConfiguration), "cv")]
[JsonDerivedType(typeof(StepTypePEISConfiguration), "peis")]
[JsonDerivedType(typeof(StepTypeGEISConfiguration), "geis")]
[JsonDerivedType(typeof(StepTypeVoltageScanConfiguration), "vs")]
public interface IStepTypeConfiguration;

/// <summary>
/// DC current set; the unit of CurrentMilliAmpere comes from SetUnit.
/// </summary>
public record CurrentSet
{
    public CurrentSelection CurrentSelection { get; set; }

    public double CurrentMilliAmpere { get; set; }

    public CurrentSetUnit SetUnit { get; set; }
}
