/*
 * Builds the path of a script's log file in the server log folder from a base name and today's
 * local date.
 */
using SollaRix.Server.Domain.Systems.Contract.Settings;
using SollaRix.Server.Domain.Systems.ScriptRunner;

namespace SollaRix.Server.Domain.Systems.Logs;

public class LogFilePathFactory : ILogFilePathFactory
{
    private readonly IServerSettings _serverSettings;

    public LogFilePathFactory(IServerSettings serverSettings)
    {
        _serverSettings = serverSettings;
    }
    
    public LogFile GenerateLogFilePath(string baseName)
    {
        // For example, base name "reset" gives "reset-yyyyMMdd.log", so all runs on the same day
        // share one file.
        var filename = $"{baseName}-{DateTime.Now:yyyyMMdd}.log";
        return new LogFile(Path.Combine(_serverSettings.LogFilePath, filename));
    }

}
