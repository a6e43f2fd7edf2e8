/*
 * Logs incoming pipeline messages at information level for debugging, while passing every message
 * unchanged to the inner handler. Each message is forwarded directly and also queued here. The
 * queue loop only logs, and it skips frequent traffic: messages with the headers MessageCreated,
 * MultiMeter and IdleMessageGenerated, and byte-count messages.
 */
using NorraVio.Infrastructure;
using NorraVio.Infrastructure.Messages;
using NorraVio.Infrastructure.Pipeline;

namespace NorraVio.Device.Pipeline;

public class DebugDecorator : HandlerBase, IHandleMessage
{
    private readonly IHandleMessage _inner;

    public DebugDecorator(ILogger<DebugDecorator> logger, IHandleMessage inner) : base(logger)
    {
        _inner = inner;
    }


    protected override Task ProcessMessageAsync(IPipelineMessage message)
    {
        if (message is HeaderPayloadMessage hpm && hpm.Header == "MessageCreated") return Task.CompletedTask;
        if (message is HeaderPayloadMessage hpm1 && hpm1.Header == "MultiMeter") return Task.CompletedTask;
        if (message is HeaderPayloadMessage hpm2 && hpm2.Header == "IdleMessageGenerated") return Task.CompletedTask;
        if (message is BytesTransferredMessage) return Task.CompletedTask;
        Logger.LogInformation("DebugMessage:{@Message}", message);
        return Task.CompletedTask;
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
        // Logging does not delay forwarding, because both run in parallel and neither depends on
        // the other.
        return Task.WhenAll(AppendMessageAsync(message), _inner.AppendToQueueAsync(message));
    }

    public Task StopAsync()
    {
        Complete();
        return Task.CompletedTask;
    }
}
