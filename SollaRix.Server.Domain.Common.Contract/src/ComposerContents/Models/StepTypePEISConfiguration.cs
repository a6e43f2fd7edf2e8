namespace SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;

/// <summary>
/// Implementation of <see cref="IStepTypeConfiguration"/> interface for the step type 'PEIS'
/// </summary>
public record StepTypePEISConfiguration : IStepTypeConfiguration
{
    /// <summary>
    /// Voltage set for DC part of the measurement
    /// </summary>
    public VoltageSet Voltage { get; set; } = new();

    /// <summary>
    /// Sinusodial amplitude in milli volts
    /// </summary>
    public double AmplitudeMilliVolts { get; set; } = 10.0;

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
