namespace SollaRix.Server.Domain.Common.Contract.Controllers;

/// <summary>
/// Kind of tester behind a controller. Values match <see cref="TesterTypeDto"/> one to one.
/// </summary>
public enum TesterType
{
    Uninitialized,
    NorraVioControl,
    NorraVioDel,
    NorraVioCryo2CL,
    Simulation,
    Other,
    I16,
    X8,
    Unknown = Uninitialized,
}

public enum TesterTypeDto
{
    Uninitialized,
    ElControl,
    ElDel,
    ElCryo2CL,
    Simulation,
    Other,
    I16,
    X8,
    Unknown = Uninitialized,
    Sim = Simulation,
}

public static class ControllersMappingExtension
{
    public static TesterType ToModel(this TesterTypeDto type) => (TesterType)type;
}
