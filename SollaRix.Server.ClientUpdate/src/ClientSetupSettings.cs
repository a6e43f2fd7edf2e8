/*
 * Binds the "ClientSetup" configuration section; GetClientUpdateInfoService combines its schemes,
 * ports, path and setup file name template into the client download URL.
 */
using SollaRix.Server.Utils.Server.Configuration;

namespace SollaRix.Server.ClientUpdate;

[ConfigurationSection("ClientSetup")]
public class ClientSetupSettings
{
    public string Scheme { get; set; } = null!;
    public string SecureScheme { get; set; } = null!;
    public string Path { get; set; } = null!;
    public string LocalPath { get; set; } = null!;
    public int Port { get; set; }
    public int SecurePort { get; set; }
    /// <summary>
    /// Template for the setup file name, in which the "|||CLIENTVERSION|||" token is replaced by
    /// the current client version.
    /// </summary>
    public string ClientSetupFilePlaceholder { get; set; } = null!;
    public string BatchFile { get; init; } = null!;
    public string BatchTemplateFile { get; set; } = null!;
    public string UrlPlaceholder { get; set; } = null!;
    public string ClientSetupPlaceholder { get; set; } = null!;
}
