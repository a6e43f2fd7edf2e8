/*
 * Settings for offering the client setup: where it is served (scheme, host, path, port), local
 * files, the client version, and placeholder strings used in templates.
 */
namespace SollaRix.Server.Contract.Infrastructure.Settings;

public interface IClientSetupSettings
{
    string Scheme { get; set; }
    string ServiceHostname { get; set; }
    string Path { get; set; }
    string LocalPath { get; set; }
    int Port { get; set; }
    string ClientSetupFilePlaceholder { get; set; }
    string ClientZipFile { get; set; }
    Version ClientVersion { get; set; }
    string BatchFile { get; set; }
    string BatchTemplateFile { get; set; }
    string UrlPlaceholder { get; set; }
    string ClientSetupPlaceholder { get; set; }
}
