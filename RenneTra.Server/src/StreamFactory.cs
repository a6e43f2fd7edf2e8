/*
 * Builds streams from a config behind a Lazy, so the Stream and a new logger from the supplied
 * delegate are created only when Value is first read.
 */
using RenneTra.Shared;
using Microsoft.Extensions.Logging;

namespace RenneTra.Server;

public class StreamFactory : IFactory<IStream, StreamConfig>
{
    private readonly Func<ILogger<Stream>> _loggerFactory;

    public StreamFactory(Func<ILogger<Stream>> loggerFactory)
    {
        _loggerFactory = loggerFactory;
    }

    public Lazy<IStream> Create(StreamConfig config)
    {
        return new Lazy<IStream>(() => new Stream(_loggerFactory.Invoke(), config.StreamName, config.Capacity, config.Mode, config.WarningAtCapacity));
    }
}
