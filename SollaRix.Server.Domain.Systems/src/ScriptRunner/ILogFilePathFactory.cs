/*
 * Contract that turns a base name into a LogFile for log output.
 */
namespace SollaRix.Server.Domain.Systems.ScriptRunner;

public interface ILogFilePathFactory
{
    LogFile GenerateLogFilePath(string baseName);
}
