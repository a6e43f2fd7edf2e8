using SollaRix.Server.Contract.Notifications;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime;

/// <summary>
/// SharedScheduler implementation for TemperatureController that allows triggering
/// the loop to run earlier than the 500ms interval.
/// </summary>
public class TemperatureControllerSharedScheduler : BasicSharedScheduler
{
    /// <summary>
    /// Guards swapping the token source so a waiter never reads a half-replaced field.
    /// </summary>
    private readonly object _lock = new();
    private CancellationTokenSource _cancellationTokenSource = new();

    public TemperatureControllerSharedScheduler(ILogger<TemperatureControllerSharedScheduler> logger) : base(logger)
    {
    }

    /// <summary>
    /// Override DelayLoopAsync to use a cancellable 500ms delay.
    /// </summary>
    protected override async Task DelayLoopAsync(bool hasMoreMessages)
    {
        CancellationToken cancellationToken;
        // Takes the current token under the lock; a TriggerEarly after this point cancels exactly
        // this token.
        lock (_lock)
        {
            cancellationToken = _cancellationTokenSource.Token;
        }

        try
        {
            // The wait ends after 500 ms, or sooner if TriggerEarly cancels the token.
            await Task.Delay(500, cancellationToken).ConfigureAwait(false);
        }
        catch (TaskCanceledException)
        {
            // Expected when TriggerEarly is called
        }
    }

    /// <summary>
    /// Triggers the scheduler to run the processing loop immediately, bypassing the delay.
    /// </summary>
    public void TriggerEarly()
    {
        lock (_lock)
        {
            // Cancelling wakes every loop currently waiting on this token.
            _cancellationTokenSource.Cancel();
            // A fresh source is needed so later delays wait the full 500 ms again instead of
            // ending at once.
            _cancellationTokenSource = new CancellationTokenSource();
        }
    }
}
