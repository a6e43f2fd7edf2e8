/*
 * Diverts connection lifecycle messages (state changed, detected, removed) into a stream named
 * "device" taken from a stream collector. Every other message is forwarded to the inner handler
 * from this handler's own queue loop. The stream is shared by name. The first instance registers
 * it with the capacity, warning and full-mode settings, and later instances reuse it without
 * applying those settings.
 */
using RenneTra.Server;
using RenneTra.Shared.Data;
using NorraVio.Controller.Collections;
using NorraVio.Infrastructure;
using NorraVio.Infrastructure.Messages;
using NorraVio.Infrastructure.Pipeline;
using NorraVio.Settings;

namespace NorraVio.Device.Pipeline;

public class DeviceSyncDecorator : HandlerBase, IHandleMessage
{
    private const string StreamName = "device";
    private readonly IHandleMessage _inner;
    private readonly IStream _stream;

    public DeviceSyncDecorator(ILogger<DeviceSyncDecorator> logger, IHandleMessage inner,
        IStreamCollector streamCollector, MqttConnectionStreamSettings settings) : base(logger)
    {
        _inner = inner;
        if (streamCollector.StreamExists(StreamName))
        {
            _stream = streamCollector.GetStream(StreamName);
            return;
        }

        logger.LogInformation("Creating Stream {StreamName}", StreamName);
        _stream = streamCollector.RegisterStream(StreamName, settings.NumberOfItemsInStream,
            settings.NumberOfItemsWarning,
            settings.FullMode);
    }

    protected override Task ProcessMessageAsync(IPipelineMessage message)
    {
        if (message is ConnectionStateChanged || message is ConnectionDetectedMessage ||
            message is ConnectionRemovedMessage)
            return _stream.AddItemAsync(StreamItem.Create(message)).AsTask();

        return _inner.AppendToQueueAsync(message);
    }

    protected override Task ProcessCompleteAsync()
    {
        return _inner.StopAsync();
    }

    public Task StartAsync(ConnectionId connectionId)
    {
        return Task.WhenAll(StartProcessingAsync(connectionId), _inner.StartAsync(connectionId));
    }

    public Task AppendToQueueAsync(IPipelineMessage message)
    {
        // Messages reach the inner handler only through the single queue loop, so their order is
        // kept.
        return AppendMessageAsync(message);
    }

    public Task StopAsync()
    {
        Complete();
        return Task.CompletedTask;
    }
}
