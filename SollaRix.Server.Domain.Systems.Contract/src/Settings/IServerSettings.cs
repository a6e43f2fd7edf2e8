/*
 * Mutable string settings naming the base, server, controller and client version files and the log
 * file path.
 */
namespace SollaRix.Server.Domain.Systems.Contract.Settings;

public interface IServerSettings
{
    string BaseVersionFile { get; set; }

    string ServerVersionFile { get; set; }

    string ControllerVersionFile { get; set; }

    string ClientVersionFile { get; set; }

    string LogFilePath { get; set; }
}
