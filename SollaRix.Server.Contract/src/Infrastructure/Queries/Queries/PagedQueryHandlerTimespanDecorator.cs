/*
 * Wraps a paged query handler to time each call and log the elapsed milliseconds together with the
 * paging figures of the result. The inner handler does all the work; the decorator only reads
 * TotalPages, PageNumber, PageSize and TotalResults from its response and returns that response
 * unchanged. An exception from the inner handler passes straight through, so a failed query writes
 * no timing log.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Queries;

public class PagedQueryHandlerTimespanDecorator<TQuery, TResponse> : IHandlePagedQuery<TQuery, TResponse>
    where TQuery : IPagedQueryRequest
    where TResponse : IResponse
{
    private readonly IHandlePagedQuery<TQuery, TResponse> _inner;
    private readonly ILogger<PagedQueryHandlerTimespanDecorator<TQuery, TResponse>> _logger;

    public PagedQueryHandlerTimespanDecorator(
        IHandlePagedQuery<TQuery, TResponse> inner,
        ILogger<PagedQueryHandlerTimespanDecorator<TQuery, TResponse>> logger)
    {
        _inner = inner;
        _logger = logger;
    }

    public async Task<PagedQueryResponse<TResponse>> HandleAsync(TQuery query, CancellationToken token)
    {
        var startTime = DateTimeOffset.Now;
        // Built from the static type arguments, not the runtime query type, so GetQuery with
        // response type Foo logs as "GetQuery-Foo".
        var queryName = typeof(TQuery).Name + "-" + typeof(TResponse).Name;
            
        var toReturn = await _inner.HandleAsync(query, token).ConfigureAwait(false);
        _logger.LogInformation("\"PagedQuery\":{Query}, \"TimeSpan\":{CommandTimespan}, \"TotalPages\":{TotalPages}, \"PageNumber\" : {PageNumber}, \"PageSize\" : {PageSize}, \"TotalResults\" : {TotalResults}", 
            queryName, (DateTimeOffset.Now - startTime).TotalMilliseconds, toReturn.TotalPages, toReturn.PageNumber, toReturn.PageSize, toReturn.TotalResults);
        return toReturn;
    }
}
