/*
 * Scheduler variant that always pauses 250 ms between rounds, ignoring whether work is pending,
 * but TriggerEarly can cut that pause short by cancelling the token the current wait uses. Each
 * trigger replaces the token source under the same lock, so later waits get a fresh, uncancelled
 * token. The cancellation is caught, which simply ends the pause.
 */
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Contract.Notifications
{
    public class NotificationSharedScheduler : BasicSharedScheduler
    {
        private readonly object _lock = new object();
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        public NotificationSharedScheduler(ILogger<NotificationSharedScheduler> logger) : base(logger)
        {
        }

        protected override async Task DelayLoopAsync(bool hasMoreMessages)
        {
            CancellationToken token;
            lock (_lock)
            {
                token = _cancellationTokenSource.Token;
            }
            try
            {
                await Task.Delay(250, token).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
            }
        }

        public void TriggerEarly()
        {
            lock (_lock)
            {
                _cancellationTokenSource.Cancel();
                _cancellationTokenSource = new CancellationTokenSource();
            }
        }
    }
}
