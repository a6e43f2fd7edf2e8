/*
 * Base for pipeline stages. Each instance owns a bounded queue of up to 1000 messages, read by one
 * loop. Subclasses call StartProcessingAsync to record the connection and start the loop,
 * AppendMessageAsync to enqueue, and Complete to stop. After Complete, the loop drains the
 * remaining messages and then calls ProcessCompleteAsync, which the decorators use to stop the
 * next stage.
 */
using System.Threading.Channels;
using NorraVio.Infrastructure;
using NorraVio.Infrastructure.Pipeline;

namespace NorraVio.Device.Pipeline;

public abstract class HandlerBase : IDisposable
{
    private readonly Channel<IPipelineMessage> _channel = Channel.CreateBounded<IPipelineMessage>(
        new BoundedChannelOptions(1000) { SingleReader = true, SingleWriter = true, FullMode = BoundedChannelFullMode.Wait });

    private bool _isDisposed;

    protected HandlerBase(ILogger logger)
    {
        Logger = logger;
    }

    protected Task StartProcessingAsync(ConnectionId connectionId)
    {
        ConnectionId = connectionId;
        // The loop runs on its own long-running task. The returned task completes at once, not
        // when the loop ends.
        Task.Factory.StartNew(ProcessQueueAsync, TaskCreationOptions.LongRunning);
        return Task.CompletedTask;
    }

    protected ILogger Logger { get; }
    protected ConnectionId ConnectionId { get; private set; }

    protected abstract Task ProcessMessageAsync(IPipelineMessage message);

    protected void Complete()
    {
        _channel.Writer.TryComplete();
    }

    protected abstract Task ProcessCompleteAsync();

    protected async Task AppendMessageAsync(IPipelineMessage message)
    {
        try
        {
            await _channel.Writer.WriteAsync(message).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            // Writing after Complete throws ChannelClosedException, which ends up here as a
            // warning, and that message is lost.
            Logger.LogWarning(e, "Error in adding Message to Queue. Message : {@Message}", message);
        }
    }

    private async Task ProcessQueueAsync()
    {
        Logger.LogInformation("{SerialNumber} -> Start Processing Queue for Type: {Type}", ConnectionId,
            GetType().Name);

        // The loop ends once the writer is completed and every buffered message has been read.
        await foreach (var ipm in _channel.Reader.ReadAllAsync().ConfigureAwait(false))
            try
            {
                await ProcessMessageAsync(ipm).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // A message that fails is logged and skipped, and the loop keeps running.
                Logger.LogError(e, "Error processing queue in handler");
            }

        Logger.LogDebug("{SerialNumber} -> Stopped Processing for Type: {Type}", ConnectionId,
            GetType().Name);

        await ProcessCompleteAsync().ConfigureAwait(false);
    }

    ~HandlerBase()
    {
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (_isDisposed) return;
        // Disposing closes the queue like Complete does, so the loop drains and calls
        // ProcessCompleteAsync. The finalizer path leaves the channel alone.
        if (disposing) _channel.Writer.TryComplete();
        _isDisposed = true;
    }
}
