namespace SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;

/// <summary>
/// Implementation of <see cref="IStepTypeConfiguration"/> interface for the step type 'GEIS'
/// </summary>
public record StepTypeGEISConfiguration : IStepTypeConfiguration
{
    /// <summary>
    /// Current set for DC part of the measurement
    /// </summary>
    public CurrentSet Current { get; set; } = new();

    /// <summary>
    /// Sinusodial amplitude in milli ampere
    /// </summary>
    public double AmplitudeMilliAmpere { get; set; } = 1.0;

    /// <summary>
    /// Only if <see cref="AmplitudeAdaptionSelection"/> = <c>AllowAdaption</c>.
    /// Allows the device to adapt the amplitude of the sinusodial signal in order to ensure sufficient resolution and 
    /// avoids over/under shoot.
    /// </summary>
    public double AmplitudeAdaptionMilliVolt { get; set; }

    /// <summary>
    /// Whether the device is allowed to adapt the amplitude or not
    /// </summary>
    public AmplitudeAdaptionSelection AmplitudeAdaptionSelection { get; set; }

    /// <summary>
    /// Frequency scan starts at this value
    /// </summary>
    public double FrequencyScanFromHz { get; set; } = 100000.0; 

    /// <summary>
    /// Frequency scan ends at this value
    /// </summary>
    public double FrequencyScanToHz { get; set; } = 0.1;

    /// <summary>
    /// Frequency per Decade in Hz
    /// Only used for GEIS/PEIS with a logarithmic scan.
    /// </summary>
    public double FrequencyPerDecadeHz { get; set; } = 6.0;
}
