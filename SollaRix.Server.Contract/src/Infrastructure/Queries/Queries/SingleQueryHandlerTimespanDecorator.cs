/*
 * Wraps a single-query handler to time each call and log the elapsed milliseconds, a query name
 * and the result's response id, returning the result unchanged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Queries;

public class SingleQueryHandlerTimespanDecorator<TQuery, TResponse> : IHandleSingleQuery<TQuery, TResponse>
    where TQuery : IQuery
    where TResponse : IResponse
{
    private readonly IHandleSingleQuery<TQuery, TResponse> _inner;
    private readonly ILogger<SingleQueryHandlerTimespanDecorator<TQuery, TResponse>> _logger;

    public SingleQueryHandlerTimespanDecorator(
        IHandleSingleQuery<TQuery, TResponse> inner,
        ILogger<SingleQueryHandlerTimespanDecorator<TQuery, TResponse>> logger)
    {
        _inner = inner;
        _logger = logger;
    }

    public async Task<TResponse> HandleAsync(TQuery query, CancellationToken token)
    {
        var startTime = DateTimeOffset.Now;
        // Uses the runtime query type, so a subclass passed as TQuery logs under its own name,
        // e.g. "GetSingleQuery-SeriesInformation".
        var queryName = query.GetType().Name + "-" + typeof(TResponse).Name;
        var toReturn = await _inner.HandleAsync(query, token).ConfigureAwait(false);
        // The null-conditional access logs an empty response id when the inner handler returns
        // null.
        _logger.LogInformation("\"SingleQuery\":{Query}, \"TimeSpan\":{CommandTimespan}, \"ResponseId\":{ResponseId}, ", 
            queryName, (DateTimeOffset.Now - startTime).TotalMilliseconds, toReturn?.ResponseId);
        return toReturn;
    }
}
