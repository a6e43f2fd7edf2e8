using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Utils.Common.Logging;

/// <summary>
/// Writes every entry of the wrapped logger inside a scope holding the given properties, e.g. the
/// script execution the entry belongs to.
/// </summary>
public class ScopedLogger<T> : ILogger<T>
{
    private readonly ILogger<T> _logger;
    private readonly IReadOnlyDictionary<string, object> _scope;

    public ScopedLogger(ILogger<T> logger, IReadOnlyDictionary<string, object> scope)
    {
        _logger = logger;
        _scope = scope;
    }

    public IDisposable? BeginScope<TState>(TState state) where TState : notnull => _logger.BeginScope(state);

    public bool IsEnabled(LogLevel logLevel) => _logger.IsEnabled(logLevel);

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
        using (_logger.BeginScope(_scope))
        {
            _logger.Log(logLevel, eventId, state, exception, formatter);
        }
    }
}
