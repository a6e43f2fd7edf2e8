/*
 * Value-type records with value equality, holding measured doubles, optional mechanical readings,
 * elapsed time, cycle count and step details, plus a separate optional frequency.
 */
using SollaRix.Server.WebUi.Shared.ScriptExecutions.ConnectionMatrices;

namespace SollaRix.Server.WebUi.Domains.DataViews.Sidebars.Status;

public record struct StatusFromOutputData
{
    public double V12 { get; set; }
    public double V1R { get; set; }
    public double V2R { get; set; }
    public double I12 { get; set; }
    public double I1R { get; set; }
    public double I2R { get; set; }

    /// <summary>
    /// These three stay null when no value is set, while the six doubles above default to zero.
    /// </summary>
    public double? Dilation { get; set; }
    public double? Force { get; set; }
    public double? Pressure { get; set; }

    public TimeSpan Time { get; set; }

    public int Cycle { get; set; }

    public string? Step { get; set; }

    public string? StepType { get; set; }

    public ComposerStepType? StepTypeEnum { get; set; }

    /// <summary>
    /// Not nullable, so a default instance holds this type's default value.
    /// </summary>
    public ConnectionMatrixViewModelOptions StepConnectionEnum { get; set; }
}

public record struct StatusFromOutputImpedanceData
{
    public double? Frequency { get; init; }
}
