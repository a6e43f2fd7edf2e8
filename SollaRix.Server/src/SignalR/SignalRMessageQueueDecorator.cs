/*
 * Wraps another INotification with a bounded in-memory queue. NotifyAsync only enqueues, and
 * StartSignalRMessageQueueAsync runs the single loop that drains the queue and forwards each
 * message to the inner notifier in arrival order. Callers do not wait for sends until the queue
 * holds 1000 messages; after that they wait for space.
 */
using System.Threading.Channels;
using SollaRix.Server.Contract.Notification.SignalR;

namespace SollaRix.Server.SignalR;

public class SignalRMessageQueueDecorator : INotification
{
    private readonly INotification _inner;
    private readonly ILogger _logger;
    /// <summary>
    /// Static, so the one-time guard covers every instance of this class in the process, not just
    /// this one.
    /// </summary>
    private static int _messageLoopRunning;

    private readonly Channel<IConcurrentSignalRMessage> _channel;

    public SignalRMessageQueueDecorator(INotification inner, ILogger<SignalRMessageQueueDecorator> logger)
    {
        _inner = inner;
        _logger = logger;
        // Full mode Wait makes writers await space rather than drop messages. Many writers and one
        // reader match the single drain loop.
        _channel = Channel
            .CreateBounded<IConcurrentSignalRMessage>(new BoundedChannelOptions(1000)
            {
                FullMode = BoundedChannelFullMode.Wait,
                SingleWriter = false,
                SingleReader = true
            });
    }

    public async Task NotifyAsync(IConcurrentSignalRMessage message)
    {
        try
        {
            // WaitToWriteAsync returns false only once the writer has been completed, and that
            // case is logged instead of throwing.
            var canWrite = await _channel.Writer.WaitToWriteAsync().ConfigureAwait(false);
            if (canWrite)
            {
                await _channel.Writer.WriteAsync(message).ConfigureAwait(false);
            }
            else
            {
                _logger.LogError("SignalR: Error in adding Message to SignalRQueue. Channel seems to be closed. Message : {@Message}", message);
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "SignalR: Error in adding Message to SignalRQueue. Message : {@Message}", message);
        }
    }

    public async Task StartSignalRMessageQueueAsync()
    {
        // Only execute One-Time
        if (Interlocked.Exchange(ref _messageLoopRunning, 1) == 0)
        {
            _logger.LogTrace("SignalR: lock acquired, entering message loop");
            try
            {
                while (await _channel.Reader.WaitToReadAsync().ConfigureAwait(false))
                {
                    var signalRMessage = await _channel.Reader.ReadAsync().ConfigureAwait(false);
                    await _inner.NotifyAsync(signalRMessage).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "SignalR: Error in message loop");
            }
        }
    }
}
