namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime;

/// <summary>
/// Connection settings handed to a temperature control script as <c>settings.Connection</c>.
/// </summary>
public class LuaNetworkTemperatureControllerConnectionSettings
{
    public required string ConnectionString { get; init; }
}
