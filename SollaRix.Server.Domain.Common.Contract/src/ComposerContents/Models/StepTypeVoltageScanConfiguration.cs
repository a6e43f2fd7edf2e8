namespace SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;

/// <summary>
/// Implementation of <see cref="IStepTypeConfiguration"/> interface for the step type 'VoltageScan'
/// </summary>
public record StepTypeVoltageScanConfiguration : IStepTypeConfiguration
{
    /// <summary>
    /// Whether the DC part is provided in Voltage or SOC
    /// </summary>
    public VoltageSelection VoltageSelection { get; set; }

    /// <summary>
    /// Slew rate of the provided voltage scan in mV/s
    /// </summary>
    public double SlewRateMilliVoltPerSecond { get; set; } = 1.0;

    /// <summary>
    /// Start voltage of the voltage scan in V
    /// </summary>
    public double StartScanAtVoltage { get; set; }
    
    /// <summary>
    /// Set unit for the scan. It defaults to VoltRelative, the same default as VoltageSet.SetUnit,
    /// so new voltage scan and constant voltage steps agree.
    /// </summary>
    public VoltageSetUnit SetUnit { get; set; } = VoltageSetUnit.VoltRelative;
}
