#nullable disable
namespace SollaRix.Server.Utils.Server.Actors.Scheduling
{
    using System.Collections.Concurrent;
    using Microsoft.Extensions.Logging;
    using SollaRix.Server.Utils.Common.Extensions;

    /// <summary>
    /// Base scheduler for any actors. Handles general timer for message processing.
    /// All it does: (i) check for any new message => tries to give the message back to the node. (ii) Run queries for the node.
    /// This version is parallelized, so it may start more than one message processing jobs concurrently.
    /// </summary>
    public class ParallelScheduler : IBasicScheduler
    {
        private bool _isStopped;
        private readonly ILogger _logger;
        /// <summary>
        /// The bag is swapped as a whole on Unregister, so a loop that is already iterating keeps
        /// its old snapshot.
        /// </summary>
        private ConcurrentBag<IScheduledProcessing> _scheduled = [];
        private readonly object _registrationLock = new();

        /// <summary>
        /// Initializes the scheduler.
        /// </summary>
        /// <param name="logger">Logger to display all messages.</param>
        public ParallelScheduler(ILogger logger)
        {
            // The loop starts before _logger is set; the null-conditional on logging covers that
            // short window.
            this.LoopAsync().DoNotWait(logger, "Message scheduling");
            _logger = logger;
        }

        /// <summary>
        /// Registers the actor to observe it for any new messages.
        /// </summary>
        /// <param name="scheduled">Scheduled actor.</param>
        public void Register(IScheduledProcessing scheduled)
        {
            // Duplicates are not checked, so registering an actor twice makes it polled twice,
            // possibly at the same time.
            lock (_registrationLock)
            {
                _scheduled.Add(scheduled);
            }
        }

        /// <summary>
        /// Unregisters the actor from observation.
        /// </summary>
        /// <param name="scheduled">Unregistered actor.</param>
        public void Unregister(IScheduledProcessing scheduled)
        {
            // ConcurrentBag has no removal, so a filtered copy replaces it. Register and Unregister
            // share a lock, so no registration is lost during this swap.
            lock (_registrationLock)
            {
                var newBag = new ConcurrentBag<IScheduledProcessing>(_scheduled.Where((a) => !ReferenceEquals(a, scheduled)));
                Interlocked.Exchange(ref _scheduled, newBag);
            }
        }

        private async Task LoopAsync()
        {
            // At most three actors are checked at the same time; each actor's own check still
            // handles one message.
            var options = new ParallelOptions()
            {
                MaxDegreeOfParallelism = 3
            };

            while (!_isStopped)
            {
                try
                {
                    var anyProcessed = false;

                    await Parallel.ForEachAsync(
                        _scheduled,
                        options,
                        async (s, _) =>
                        {
                            // Several workers update this flag at once without a lock, so a true
                            // result can be lost and cause one extra 50 ms wait.
                            anyProcessed |= await s.SchedulerCheckAsync().ConfigureAwait(false);
                        }).ConfigureAwait(false);

                    if (!anyProcessed)
                    {
                        await Task.Delay(50).ConfigureAwait(false);
                    }
                }
                catch (Exception e)
                {
                    _logger?.LogError(e, "Unhandled error in the scheduler. Slowing down");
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
            // Unlike Unregister, Clear empties the current bag in place.
            _isStopped = true;
        }
    }
}
