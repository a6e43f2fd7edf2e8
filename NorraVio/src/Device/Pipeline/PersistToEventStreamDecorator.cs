/*
 * Wraps an inner handler and writes pipeline messages to a per-connection stream before forwarding
 * them. On start it looks up the stream named "connection-" plus the connection's stream name and
 * reuses it if the collector already has it. Otherwise it registers that stream with the size,
 * warning and full-mode values from the settings. Traffic, channel statistics, system statistics
 * and multimeter messages skip the stream and go straight to the inner handler. Everything else is
 * stored first and then forwarded.
 */
using NorraVio.Infrastructure;
using NorraVio.Infrastructure.Messages;
using NorraVio.Infrastructure.Pipeline;
using NorraVio.Settings;
using RenneTra.Server;
using RenneTra.Shared.Data;

namespace NorraVio.Device.Pipeline;

public class PersistToEventStreamDecorator : HandlerBase, IHandleMessage
{
    private readonly IHandleMessage _inner;
    private readonly MqttConnectionStreamSettings _settings;
    private readonly IStreamCollector _streamCollector;
    private bool _isDisposed;
    private IStream? _stream;

    public PersistToEventStreamDecorator(ILogger<PersistToEventStreamDecorator> logger, IStreamCollector streamCollector,
        MqttConnectionStreamSettings settings, IHandleMessage inner) : base(logger)
    {
        _streamCollector = streamCollector;
        _settings = settings;
        _inner = inner;
    }

    public Task StartAsync(ConnectionId connectionId)
    {
        var streamName = $"connection-{connectionId.StreamName}";
        // Checking first means a second start with the same stream name gets the existing stream
        // rather than a new registration.
        _stream = _streamCollector.StreamExists(streamName)
            ? _streamCollector.GetStream(streamName)
            : _streamCollector.RegisterStream(streamName, _settings.NumberOfItemsInStream, _settings.NumberOfItemsWarning,
                _settings.FullMode);

        return Task.WhenAll(StartProcessingAsync(connectionId), _inner.StartAsync(connectionId));
    }

    public Task AppendToQueueAsync(IPipelineMessage message)
    {
        return AppendMessageAsync(message);
    }

    public Task StopAsync()
    {
        Complete();
        return Task.CompletedTask;
    }

    protected override async Task ProcessMessageAsync(IPipelineMessage message)
    {
        if (message is BytesTransferredMessage or ChannelStatisticsMessage or SystemStatisticsMessage or MultimeterPipelineMessage)
        {
            await _inner.AppendToQueueAsync(message).ConfigureAwait(false);
            return;
        }
        
        // If StartAsync has not set the stream, the message is not stored, but it is still passed
        // on below.
        if (_stream != null)
        {
            Logger.LogTrace("LocId({LocationId}), StreamName({StreamName})-> Sending Message: {@Message}",
                ConnectionId?.LocationId, _stream.StreamName, message);
            await _stream.AddItemAsync(StreamItem.Create(message)).ConfigureAwait(false);
        }
        else
        {
            Logger.LogWarning("No Stream defined for Pipeline Message. Message:{@Message}", message);
        }

        await _inner.AppendToQueueAsync(message).ConfigureAwait(false);
    }

    protected override Task ProcessCompleteAsync()
    {
        return _inner.StopAsync();
    }

    /// <summary>
    /// The flag ensures that repeated calls, including the one from the finalizer, dispose the
    /// stream and call the base only once.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (_isDisposed)
        {
            return;
        }

        _isDisposed = true;

        _stream?.Dispose();

        base.Dispose(disposing);
    }

    ~PersistToEventStreamDecorator()
    {
        Dispose(false);
    }
}
