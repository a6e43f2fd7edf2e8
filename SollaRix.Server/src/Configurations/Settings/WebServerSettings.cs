/*
 * Holds the web server's HTTP and HTTPS ports; because both are required, every object initializer
 * must set them.
 */
using SollaRix.Server.Utils.Server.Configuration;

namespace SollaRix.Server.Configurations.Settings;

[ConfigurationSection("WebServer")]
public class WebServerSettings
{
    public const string OptionsName = "WebServer";

    public required int HttpPort { get; set; }
    public required int HttpsPort { get; set; }
}
