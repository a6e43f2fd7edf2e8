/*
 * Holds the server's configuration values bound from the ServerSettings section, and one object
 * serves the infrastructure, domain systems and version-tester code through three interfaces.
 * Every string starts as an empty string rather than null, so a missing key yields an empty path,
 * host or file name. An unset AptPort is zero and AptUseLocalServer is false.
 */
using SollaRix.Server.Utils.Server.Configuration;

namespace SollaRix.Server.Settings;

/// <summary>
/// Bound from the "ServerSettings" section; serves the interface of both server generations.
/// </summary>
[ConfigurationSection("ServerSettings")]
public class ServerSettings : Contract.Infrastructure.Settings.IServerSettings, Domain.Systems.Contract.Settings.IServerSettings,
    Domain.Controller.Versions.IServerSettingsForPatTester
{
    public string BaseVersionFile { get; set; } = string.Empty;
    public string ServerVersionFile { get; set; } = string.Empty;
    public string ControllerVersionFile { get; set; } = string.Empty;
    public string ClientVersionFile { get; set; } = string.Empty;
    public string ClientBuildDateFile { get; set; } = string.Empty;
    public string AptScheme { get; set; } = string.Empty;
    public string AptServer { get; set; } = string.Empty;
    public bool AptUseLocalServer { get; set; }
    public string AptPath { get; set; } = string.Empty;
    public int AptPort { get; set; }
    public string LogFilePath { get; set; } = string.Empty;
}
