/*
 * Wraps an ILogger<T> so that each Log call runs inside a scope built from a fixed dictionary,
 * which lets scope-aware providers attach the same key/value pairs to every entry. ForScoped
 * builds such a wrapper with a single "Scope" key.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace NorraVio.Hardware.Extensions;

public class ScopedLogger<T> : ILogger<T>
{
    private ILogger<T> _log;
    private Dictionary<string, object> _scope;
    
    public ScopedLogger(ILogger<T> log, Dictionary<string, object> scope)
    {
        _log = log;
        _scope = scope;
    }

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
        // The scope is opened for this entry only and disposed right after it is written, so the
        // dictionary never outlives a single call.
        using (BeginLogScope())
        {
            _log.Log(logLevel, eventId, state, exception, formatter);
        }
    }

    public bool IsEnabled(LogLevel logLevel)
    {
        return _log.IsEnabled(logLevel);
    }

    /// <summary>
    /// Caller scopes pass straight to the inner logger; the fixed dictionary is added only when Log
    /// runs.
    /// </summary>
    public IDisposable BeginScope<TState>(TState state)
    {
        return _log.BeginScope(state);
    }

    private IDisposable BeginLogScope()
    {
        return _log.BeginScope(_scope);
    }
}

public static class ScopedLoggerExtensions
{
    /// <summary>
    /// Wraps the logger so each entry carries the given "Scope" value.
    /// </summary>
    public static ILogger<T> ForScoped<T>(this ILogger<T> logger, string scope) => new ScopedLogger<T>(logger, new Dictionary<string, object> { { "Scope", scope } });
}
