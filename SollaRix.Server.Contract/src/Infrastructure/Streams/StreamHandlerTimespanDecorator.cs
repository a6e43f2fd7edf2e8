/*
 * Wraps a stream handler and logs, at debug level, the event type name, the elapsed milliseconds
 * and the inner result's success flag.
 */
using Microsoft.Extensions.Logging;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;

namespace SollaRix.Server.Contract.Infrastructure.Streams;

public class StreamHandlerTimeSpanDecorator<T> : IHandleStream<T> where T : StreamBase
{
    private readonly IHandleStream<T> _inner;
    private readonly ILogger _logger;

    public StreamHandlerTimeSpanDecorator(ILogger<StreamHandlerTimeSpanDecorator<T>> logger, IHandleStream<T> inner)
    {
        _logger = logger;
        _inner = inner;
    }

    public async Task<StreamResult> HandleAsync(T data)
    {
        var startTime = DateTimeOffset.Now;
        var commandName = typeof(T).Name;
        // Timing covers only the awaited inner call; if that call throws, nothing is logged and
        // the exception passes through.
        var result = await _inner.HandleAsync(data).ConfigureAwait(false);
        _logger.LogDebug("\"Command\" : {Command}, \"TimeSpan\" : {CommandTimespan}, \"Successful\" : {Successful} ",
            commandName, (DateTimeOffset.Now - startTime).TotalMilliseconds, result.IsSuccessful);
        return result;
    }
}
