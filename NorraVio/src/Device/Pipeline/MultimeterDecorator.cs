/*
 * Sits in a chain of message handlers and turns header-and-payload messages with the header
 * "MultiMeter" into typed multimeter messages, then passes them to the wrapped inner handler.
 * Every other message is forwarded unchanged, whether it has another header or is of another type.
 * Starting runs this handler's processing and the inner handler's start together. Completing this
 * handler stops the inner one, so shutdown is passed down the chain.
 */
using System.Text.Json;
using NorraVio.Infrastructure;
using NorraVio.Infrastructure.Messages;
using NorraVio.Infrastructure.Pipeline;

namespace NorraVio.Device.Pipeline;

public class MultimeterDecorator : HandlerBase, IHandleMessage
{
    private readonly IHandleMessage _inner;

    public MultimeterDecorator(ILogger<MultimeterDecorator> logger, IHandleMessage inner) : base(logger)
    {
        _inner = inner;
    }

    protected override Task ProcessMessageAsync(IPipelineMessage message)
    {
        if (message is HeaderPayloadMessage headerPayloadMessage)
        {
            return headerPayloadMessage.Header switch
            {
                "MultiMeter" => AddMultimeterMessageAsync(headerPayloadMessage),
                _ => _inner.AppendToQueueAsync(message)
            };
        }

        return _inner.AppendToQueueAsync(message);
    }

    /// <summary>
    /// If the payload deserializes to null or throws, it is only logged as a warning and dropped,
    /// so nothing reaches the inner handler for it.
    /// </summary>
    private async Task AddMultimeterMessageAsync(HeaderPayloadMessage message)
    {
        try
        {
            var multimeter = JsonSerializer.Deserialize<MultimeterPipelineMessage>(message.Payload);
            if (multimeter is not null)
            {
                Logger.LogTrace("Setting Multimeter to {@MultiMeter}", multimeter);
                // Each parsed reading gets a fresh event id and the local creation time before it
                // is forwarded.
                multimeter.EventId = Guid.NewGuid();
                multimeter.Created = DateTimeOffset.Now;

                await _inner.AppendToQueueAsync(multimeter).ConfigureAwait(false);
                return;
            }

            Logger.LogWarning("Could not deserialize MultimeterMessage from HeaderPayload. Payload : {Payload}",
                message.Payload);
        }
        catch (Exception e)
        {
            Logger.LogWarning(e, "Could not deserialize MultimeterMessage from HeaderPayload. Payload : {Payload}",
                message.Payload);
        }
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
        return AppendMessageAsync(message);
    }

    public Task StopAsync()
    {
        Complete();
        return Task.CompletedTask;
    }
}
