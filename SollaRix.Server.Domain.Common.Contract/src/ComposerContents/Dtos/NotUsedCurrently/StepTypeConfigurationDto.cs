/*
 * Records for three kinds of step configuration: voltage scan, constant voltage and PEIS, each an
 * IStepTypeConfigurationDto. They also define the shared VoltageSetDto, which defaults SetUnit to
 * VoltsRelative.
 */
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;

namespace SollaRix.Server.Domain.Common.Contract.ComposerContents.Dtos.NotUsedCurrently;

public record StepTypeVoltageScanConfigurationDto : IStepTypeConfigurationDto
{
    public VoltageSelectionDto VoltageSelection { get; set; }

    public double SlewRate { get; set; }

    public double StartScanAtVoltage { get; set; }

    public VoltageSetUnitDto SetUnit { get; set; }
}

public record StepTypeConstantVoltageConfigurationDto : IStepTypeConfigurationDto
{
    public VoltageSetUnitDto Voltage { get; set; }
}

public record StepTypePEISConfigurationDto : IStepTypeConfigurationDto
{
    public VoltageSetDto Voltage { get; set; }

    public double AmplitudeMilliVolts { get; set; }

    public double FrequencyScanFromHz { get; set; }

    public double FrequencyScanToHz { get; set; }

    public double FrequencyPerDecadeHz { get; set; }

    public StepTypePEISConfigurationDto()
    {
        // VoltageSetDto is a reference type, so without this Voltage would start as null.
        Voltage = new VoltageSetDto();
    }
}

public record VoltageSetDto
{
    public VoltageSelection VoltageSelection { get; set; }

    public double Voltage { get; set; }

    public VoltageSetUnitDto SetUnit { get; set; }

    public VoltageSetDto()
    {
        SetUnit = VoltageSetUnitDto.VoltsRelative;
    }
}
