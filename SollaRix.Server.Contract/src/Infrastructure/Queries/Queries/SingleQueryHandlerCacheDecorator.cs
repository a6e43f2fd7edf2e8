/*
 * Wraps a single-query handler so queries marked long-running are computed in the background and
 * answered from a memory cache, while other queries go straight to the inner handler. The first
 * request for a key stores an empty placeholder for five minutes, starts the inner handler and
 * throws StillProcessingException; later requests get that exception until a response is present.
 * A successful response is cached for one minute; a failed response or an exception removes the
 * key, so the next request starts over.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Queries;

public class SingleQueryHandlerCacheDecorator<TQuery, TResponse> : IHandleSingleQuery<TQuery, TResponse>
    where TQuery : IQuery
    where TResponse : IResponse
{
    private readonly IHandleSingleQuery<TQuery, TResponse> _inner;
    private readonly ILogger<SingleQueryHandlerCacheDecorator<TQuery, TResponse>> _logger;
    private readonly IMemoryCache _cache;

    public SingleQueryHandlerCacheDecorator(
        IHandleSingleQuery<TQuery, TResponse> inner,
        ILogger<SingleQueryHandlerCacheDecorator<TQuery, TResponse>> logger,
        IMemoryCache cache)
    {
        _inner = inner;
        _logger = logger;
        _cache = cache;
    }

    public async Task<TResponse> HandleAsync(TQuery query, CancellationToken token)
    {
        return query is ILongRunningQuery 
            ? await ProcessLongRunningQueryAsync(query).ConfigureAwait(false)
            : await _inner.HandleAsync(query, token).ConfigureAwait(false);
    }
        
    private Task<TResponse> ProcessLongRunningQueryAsync(TQuery query)
    {
        var key = query.ToQueryCacheKey();
        var cacheResult = _cache.Get<QueryCacheResult>(key);
        if (cacheResult == null)
        {
            cacheResult = new QueryCacheResult();
            _cache.Set(key, cacheResult, TimeSpan.FromMinutes(5));
            // A default token can never be cancelled, so the background work ignores the caller's
            // token and keeps running after the starting request has returned.
            var longRunningToken = new CancellationToken();
            Task.Run(async () =>
            {
                try
                {
                    var response = await InvokeAndCacheInnerHandlerAsync(query, key, longRunningToken).ConfigureAwait(false);
                    // Also fills the placeholder object, so a caller still holding that earlier
                    // entry sees the response.
                    cacheResult.Response = response;
                }
                catch
                {
                    _cache.Remove(key);
                    throw;
                }
            }, longRunningToken).DoNotWait(_logger);
            // The first caller never receives the result directly; it must send the same query
            // again later.
            throw new StillProcessingException();
        }

        if (cacheResult.Response == null)
        {
            _logger.LogDebug("Request of handling query {Query} is still processing", typeof(TResponse).Name);
            throw new StillProcessingException();
        }
            
        _logger.LogDebug("Request of handling query {Query} found in Cache", typeof(TResponse).Name);
        return Task.FromResult((TResponse)cacheResult.Response);
    }

    private async Task<TResponse> InvokeAndCacheInnerHandlerAsync(TQuery query, CacheKey key, CancellationToken token)
    {
        var response = await _inner.HandleAsync(query, token).ConfigureAwait(false);
        if (response.IsSuccessful)
        {
            _cache.Set(key, new QueryCacheResult { Response = response }, TimeSpan.FromMinutes(1));
        }
        else
        {
            _cache.Remove(key);
        }
        return response;
    }
}
