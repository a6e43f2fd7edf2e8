/*
 * Runs one background polling loop for each registered processor. Each loop calls ProcessAsync
 * again and again, and pauses 500 ms whenever the call reports no more work. A loop stops when its
 * processor is unregistered or when the scheduler is disposed. Each loop has its own cancellation
 * source, stored in a concurrent map keyed by processor, and Unregister and Dispose cancel it to
 * cut a pending pause short.
 */
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Utils.Common.Extensions;
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;

namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime;

public class TemperatureControllerScheduler : BasicSharedScheduler
{
    private readonly ILogger<TemperatureControllerScheduler> _logger;

    public TemperatureControllerScheduler(ILogger<TemperatureControllerScheduler> logger) : base(logger)
    {
        _logger = logger;
    }
    private bool _isStopped;
    private CancellationTokenSource _cancellationTokenSource = null!;
    private readonly ConcurrentDictionary<IScheduledProcessor, CancellationTokenSource> _loops = new();

    public override void Register(IScheduledProcessor scheduledProcessor)
    {
        _isStopped = false;
        _cancellationTokenSource = new CancellationTokenSource();
        _loops[scheduledProcessor] = _cancellationTokenSource;
        LoopAsync(scheduledProcessor).DoNotWait(_logger, "TemperatureControllerScheduler loop");
    }

    public override void Unregister(IScheduledProcessor scheduledProcessor)
    {
        if (_loops.TryRemove(scheduledProcessor, out var cancellationTokenSource))
        {
            cancellationTokenSource.Cancel();
        }
    }

    private async Task LoopAsync(IScheduledProcessor scheduledProcessor)
    {
        // This read happens before the first await, so the loop keeps the source that Register
        // just created even if a later Register replaces the field.
        var cancellationTokenSource = _cancellationTokenSource;
        while (!_isStopped && !cancellationTokenSource.IsCancellationRequested)
        {
            var hasMoreMessages = await scheduledProcessor.ProcessAsync().ConfigureAwait(false);
            // A true result starts the next pass at once. A false result waits 500 ms, or less if
            // the token is cancelled, and then the loop condition ends the loop.
            if (!hasMoreMessages)
            {
                try
                {
                    await Task.Delay(500, cancellationTokenSource.Token).ConfigureAwait(false);
                }
                catch (TaskCanceledException)
                {
                    // Could happen when it is disposing
                }
            }
        }
    }

    public void Dispose()
    {
        _isStopped = true;
        foreach (var cancellationTokenSource in _loops.Values)
        {
            if (!cancellationTokenSource.IsCancellationRequested)
            {
                cancellationTokenSource.Cancel();
            }
        }
    }
}
