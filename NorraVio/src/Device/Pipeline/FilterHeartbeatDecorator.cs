/*
 * Forwards every message to the inner handler through its own queue, except header/payload
 * messages whose header is IdleMessageGenerated, which are dropped. Stopping closes the queue, and
 * once the queue has drained the inner handler is stopped.
 */
using NorraVio.Infrastructure;
using NorraVio.Infrastructure.Messages;
using NorraVio.Infrastructure.Pipeline;

namespace NorraVio.Device.Pipeline;

/// <summary>
///     Drop Heartbeat Messages
/// </summary>
public class FilterHeartbeatDecorator : HandlerBase, IHandleMessage
{
    private readonly IHandleMessage _inner;

    public FilterHeartbeatDecorator(ILogger<FilterHeartbeatDecorator> logger, IHandleMessage inner) : base(logger)
    {
        _inner = inner;
    }

    protected override async Task ProcessMessageAsync(IPipelineMessage message)
    {
        if (message is HeaderPayloadMessage hpm)
        {
            // Only this exact header is filtered out, because the string comparison is ordinal and
            // case-sensitive.
            if (hpm.Header != "IdleMessageGenerated")
                await _inner.AppendToQueueAsync(message).ConfigureAwait(false);
        }
        else
        {
            await _inner.AppendToQueueAsync(message).ConfigureAwait(false);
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
