/*
 * Thread-safe in-memory log: timestamped entries go into one list guarded by a single lock.
 */
namespace SollaRix.Server.BackgroundOperations;

public sealed class OperationLogger : IOperationLogger
{
    private readonly List<OperationLogEntry> _entries = new();
    private readonly object _lock = new();

    public IReadOnlyList<OperationLogEntry> Entries
    {
        get
        {
            // ToList inside the lock returns a snapshot, so callers can enumerate it while other
            // threads keep logging.
            lock (_lock)
                return _entries.ToList();
        }
    }

    public void Log(OperationLogSeverity severity, string message)
    {
        // The timestamp is taken before the lock, so under contention list order can differ
        // slightly from timestamp order.
        var entry = new OperationLogEntry
        {
            Timestamp = DateTimeOffset.UtcNow,
            Severity = severity,
            Message = message
        };

        lock (_lock)
            _entries.Add(entry);
    }

    public void LogInfo(string message) => Log(OperationLogSeverity.Info, message);
    public void LogDebug(string message) => Log(OperationLogSeverity.Debug, message);
    public void LogWarning(string message) => Log(OperationLogSeverity.Warning, message);
    public void LogError(string message) => Log(OperationLogSeverity.Error, message);

    public void LogError(Exception exception, string message)
    {
        // The concatenation uses the exception's ToString, so its type, message and stack trace
        // follow the message after a space.
        var entry = new OperationLogEntry
        {
            Timestamp = DateTimeOffset.UtcNow,
            Severity = OperationLogSeverity.Error,
            Message = message + " " + exception
        };

        lock (_lock)
            _entries.Add(entry);
    }

    public void Clear()
    {
        lock (_lock)
            _entries.Clear();
    }
}
