/*
 * Server settings: the version and build date file paths for base, server, controller and client,
 * an APT repository location (scheme, server, path, port, or a local server), and the log file
 * path.
 */
namespace SollaRix.Server.Contract.Infrastructure.Settings
{
    public interface IServerSettings
    {
        string BaseVersionFile { get; set; }
        string ServerVersionFile { get; set; }
        string ControllerVersionFile { get; set; }
        string ClientVersionFile { get; set; }
        string ClientBuildDateFile { get; set; }
        string AptScheme { get; set; }
        string AptServer { get; set; }
        bool AptUseLocalServer { get; set; }
        string AptPath { get; set; }
        int AptPort { get; set; }
        string LogFilePath { get; set; }
    }
}
