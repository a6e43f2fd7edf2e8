/*
 * Wraps a series chunk handler to time each call and log the elapsed milliseconds, the requested
 * series and chunk, and how many points came back.
 */
using System;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Queries;

public class SeriesQueryHandlerTimespanDecorator: IHandleSeriesQuery
{
    private readonly IHandleSeriesQuery _inner;
    private readonly ILogger<SeriesQueryHandlerTimespanDecorator> _logger;

    public SeriesQueryHandlerTimespanDecorator(
        IHandleSeriesQuery inner,
        ILogger<SeriesQueryHandlerTimespanDecorator> logger)
    {
        _inner = inner;
        _logger = logger;
    }

    public async Task<SeriesChunk> HandleAsync(SeriesQuery query)
    {
        var startTime = DateTimeOffset.Now;
        var toReturn = await _inner.HandleAsync(query).ConfigureAwait(false);
        // The label reads "seriesId:chunkNumber", so chunk 3 logs as "<guid>:3"; Points.Count is
        // read here, so the inner handler must return a chunk with a Points list.
        _logger.LogInformation("\"SeriesQuery\":{Query}, \"TimeSpan\":{CommandTimespan}, \"Number of Points\":{Points}, ", 
            $"{query.SeriesId}:{query.ChunkNumber}", (DateTimeOffset.Now - startTime).TotalMilliseconds, toReturn.Points.Count);
        return toReturn;
    }
}
