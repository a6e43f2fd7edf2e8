#nullable disable
namespace SollaRix.Server.Utils.Server.Actors.Scheduling
{
    using Microsoft.Extensions.Logging;
    using SollaRix.Server.Utils.Common.Extensions;
    using SollaRix.Server.Utils.Common.Lists;

    /// <summary>
    /// Base scheduler for any actors. Handles general timer for message processing.
    /// All it does: (i) check for any new message => tries to give the message back to the node. (ii) Run queries for the node.
    /// </summary>
    public class BasicScheduler : IBasicScheduler
    {
        private bool _isStopped;
        private readonly ILogger _logger;
        private ElConcurrentSet<IScheduledProcessing> _scheduled = new ElConcurrentSet<IScheduledProcessing>();

        /// <summary>
        /// Initializes the scheduler.
        /// </summary>
        /// <param name="logger">Logger to display all messages.</param>
        public BasicScheduler(ILogger logger)
        {
            // The loop starts before _logger is assigned, so an error caught in the first pass can
            // find _logger still null when logging.
            this.LoopAsync().DoNotWait(logger, "Message scheduling");
            _logger = logger;
        }

        /// <summary>
        /// Registers the actor to observe it for any new messages.
        /// </summary>
        /// <param name="scheduled">Scheduled actor.</param>
        public void Register(IScheduledProcessing scheduled)
        {
            // Registering here alone is enough for the loop to begin polling the actor on its next
            // pass.
            _scheduled.Add(scheduled);
        }

        /// <summary>
        /// Unregisters the actor from observation.
        /// </summary>
        /// <param name="scheduled">Unregistered actor.</param>
        public void Unregister(IScheduledProcessing scheduled)
        {
            _scheduled.Remove(scheduled);
        }

        private async Task LoopAsync()
        {
            while (!_isStopped)
            {
                try
                {
                    var anyProcessed = false;

                    // Actors are checked one after another on one loop, so a slow handler holds up
                    // every other actor on this scheduler.
                    foreach (var s in _scheduled)
                    {
                        anyProcessed |= await s.SchedulerCheckAsync().ConfigureAwait(false);
                    }

                    if (!anyProcessed)
                    {
                        // The loop waits 50 ms only when a full pass found no work. A busy loop
                        // keeps spinning without that pause.
                        await Task.Delay(50).ConfigureAwait(false);
                    }
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Unhandled error in the scheduler. Slowing down");
                    // After an error the loop waits 1 second before trying again.
                    await Task.Delay(1000).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Dispose it.
        /// </summary>
        public void Dispose()
        {
            _scheduled.Clear();
            // The loop finishes its current pass before it sees this flag and stops.
            _isStopped = true;
        }
    }
}
