/*
 * A generic stream handler that stores any entry derived from StreamLogBase through the stream
 * repository, but only when the entry carries a stream id.
 */
using SollaRix.Server.Contract.Infrastructure.Streams;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Streams.Logs;

public class StreamLogHandler<T> : IHandleStream<T> where T : StreamLogBase
{
    
    private readonly ILogger<StreamLogHandler<T>> _logger;
    private readonly IStreamRepository _repository;

    public StreamLogHandler(ILogger<StreamLogHandler<T>> logger, IStreamRepository repository)
    {
        _logger = logger;
        _repository = repository;
    }

    public async Task<StreamResult> HandleAsync(T data)
    {
        // An empty StreamId leaves no stream to attach to. The entry is logged at debug level and
        // reported as unsuccessful, and the repository is never called.
        if (data.StreamId == Guid.Empty)
        {
            _logger.LogDebug("StreamId is empty. Data not saved. Data:{@Data}", data);
            return new StreamResult {IsSuccessful = false};
        }

        var result = await _repository.PersistAsync(data).ConfigureAwait(false);
        // Only the repository's success flag is passed on to the caller.
        return new StreamResult {IsSuccessful = result.IsSuccessful};
    }
}
