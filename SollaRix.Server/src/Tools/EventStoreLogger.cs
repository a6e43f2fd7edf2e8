/*
 * Adapts the event store client's logger interface to Microsoft.Extensions.Logging. Each Error,
 * Info and Debug overload passes its format, its arguments and any exception to LogError,
 * LogInformation or LogDebug. The format is used as a message template, so its placeholders are
 * filled from args by position.
 */
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Tools;

/// <summary>
/// Writes the event store client's log lines into the server's logging.
/// </summary>
public class EventStoreLogger : EventStore.ClientAPI.ILogger
{
    private readonly ILogger<EventStoreLogger> _logger;

    public EventStoreLogger(ILogger<EventStoreLogger> logger)
    {
        _logger = logger;
    }

    public void Error(string format, params object[] args) => _logger.LogError(format, args);

    public void Error(Exception ex, string format, params object[] args) => _logger.LogError(ex, format, args);

    public void Info(string format, params object[] args) => _logger.LogInformation(format, args);

    public void Info(Exception ex, string format, params object[] args) => _logger.LogInformation(ex, format, args);

    public void Debug(string format, params object[] args) => _logger.LogDebug(format, args);

    public void Debug(Exception ex, string format, params object[] args) => _logger.LogDebug(ex, format, args);
}
