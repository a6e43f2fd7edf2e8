/*
 * Per-operation log contract: entries can be read back and cleared.
 */
namespace SollaRix.Server.BackgroundOperations;

public interface IOperationLogger
{
    IReadOnlyList<OperationLogEntry> Entries { get; }

    void Log(OperationLogSeverity severity, string message);
    void LogInfo(string message);
    void LogDebug(string message);
    void LogWarning(string message);
    void LogError(string message);
    void LogError(Exception exception, string message);

    void Clear();
}

public enum OperationLogSeverity
{
    /// <summary>
    /// Values start at 2 and rise with severity, so comparisons such as severity &gt;= Warning
    /// order the levels.
    /// </summary>
    Debug = 2,
    Info = 3,
    Warning = 4,
    Error = 5
}
