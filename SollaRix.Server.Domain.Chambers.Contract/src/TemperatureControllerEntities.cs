namespace SollaRix.Server.Domain.Chambers.Contract;

public static class TemperatureControllerEntities
{
    /// <summary>
    /// Entity name the temperature controller handlers notify changes under.
    /// </summary>
    public const string TemperatureController = "TemperatureController";
}
