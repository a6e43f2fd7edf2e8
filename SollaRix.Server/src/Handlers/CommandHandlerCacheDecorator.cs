using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using Microsoft.Extensions.Caching.Memory;

namespace SollaRix.Server.Handlers;

/// <summary>
/// Answers a command that arrives again (same type, aggregate, version and correlation, e.g. a
/// resent request) with the result of the first one for a minute, instead of processing it twice.
/// Only successful results are kept. Commands without a correlation id, and commands that skip the
/// concurrency check (their version names no state of the aggregate), always pass.
/// </summary>
public class CommandHandlerCacheDecorator<T> : IHandleCommand<T> where T : ICommand
{
    private readonly IHandleCommand<T> _inner;
    private readonly IMemoryCache _cache;

    public CommandHandlerCacheDecorator(IHandleCommand<T> inner, IMemoryCache cache)
    {
        _inner = inner;
        _cache = cache;
    }

    public async Task<CommandResult> HandleAsync(T command)
    {
        if (command.CorrelationId == Guid.Empty || command.IgnoreConcurrency)
            return await _inner.HandleAsync(command).ConfigureAwait(false);

        var key = command.ToCacheKey();
        if (_cache.TryGetValue(key, out CommandResult? cached) && cached != null) return cached;

        var result = await _inner.HandleAsync(command).ConfigureAwait(false);
        if (result.IsSuccessful) _cache.Set(key, result, TimeSpan.FromMinutes(1));
        return result;
    }
}
