namespace SollaRix.Server.Domain.TestCells.Contract.Dtos;

/// <summary>
/// Values are numbered by position from 0; inserting or reordering members shifts every later
/// number.
/// </summary>
public enum TestCellCapabilityEnum
{
    UpperPlunger,
    LowerPlunger,
    ElectrodeR,
    Electrolyte,
    Electrode2,
    Electrode1,
    InsulationSleeveWithElectrodeR,
    SealingRing,
    TestCell2ECoinAdapter12,
    TestCell2ECoinAdapter16,
    TestCell2ECoinAdapter20,
    TestCell2ECoinAdapter24,
    TestCell2ECoinAdapter30,
    TestCell3ECoinAdapter,
    CableAdapter,
    DisplacementSensor,
    ForceSensor,
    GasPressureSensor,
    TemperatureSensor,
    QsDummy,
    UniAdapter,
    Generic
}
