/*
 * Declares each member once, without aliases, numbered from 0 in order. A numeric cast between a
 * model enum and its counterpart here keeps the position, so VoltsRelative is 1, like
 * VoltageSetUnit.Relative.
 */
namespace SollaRix.Server.Domain.Common.Contract.ComposerContents.Dtos;

// Transfer counterparts of the composer model enums (see ComposerContents.Models), for the DTOs
// under NotUsedCurrently.

public interface IStepTypeConfigurationDto;

public enum ComposerStepTypeDto
{
    Rest,
    Off,
    ConstantCurrent,
    ConstantVoltage,
    PEIS,
    GEIS,
    VoltageScan,
}

public enum ComposerLimitOperatorDto
{
    GreaterThan,
    LessThan,
}

public enum CurrentSelectionDto
{
    I12,
    I1,
    I2,
}

public enum CurrentSetUnitDto
{
    Absolute,
    Relative,
    PerMass1,
    PerMass2,
    CRate,
}

public enum VoltageSelectionDto
{
    I12_V12,
    I12_V1R,
    I1R_V1R,
    I12_V2R,
    I2R_V2R,
}

public enum VoltageSetUnitDto
{
    VoltsAbsolute,
    VoltsRelative,
    CRate,
}
