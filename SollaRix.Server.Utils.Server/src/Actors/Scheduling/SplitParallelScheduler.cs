#nullable disable
namespace SollaRix.Server.Utils.Server.Actors.Scheduling
{
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Base scheduler for any actors. Contains basic scheduler instances and distibutes any to them in a Round Robin fashion.
    /// </summary>
    public class SplitParallelScheduler : IBasicScheduler
    {
        private readonly List<IBasicScheduler> _schedulers;
        private int _currentSchedulerIndex;
        /// <summary>
        /// There are always ten inner loops, each with its own polling task.
        /// </summary>
        private readonly int _schedulerCount = 10;

        /// <summary>
        /// Initializes a new instance of the <see cref="SplitParallelScheduler"/> class.
        /// </summary>
        /// <param name="logger">Logger that will be used.</param>
        public SplitParallelScheduler(ILogger logger)
        {
            _schedulers = new List<IBasicScheduler>(_schedulerCount);
            for (var i = 0; i < _schedulerCount; i++)
            {
                // Each inner BasicScheduler keeps its actors on its own loop, so a slow actor only
                // holds up the others on the same loop.
                _schedulers.Add(new BasicScheduler(logger));
            }
        }

        /// <summary>
        /// Registers the actor to observe it for any new messages.
        /// </summary>
        /// <param name="scheduled">Scheduled actor.</param>
        public void Register(IScheduledProcessing scheduled)
        {
            // Actors are spread in registration order: the 1st and 11th share a loop. The index
            // update is not atomic, so concurrent callers can land on the same loop.
            this.GetNextScheduler().Register(scheduled);
        }

        /// <summary>
        /// Unregisters the actor from observation.
        /// </summary>
        /// <param name="scheduled">Unregistered actor.</param>
        public void Unregister(IScheduledProcessing scheduled)
        {
            // The inner scheduler holding the actor is not recorded, so every one is asked to
            // remove it; a remove on one that lacks it has no effect.
            foreach (var scheduler in _schedulers)
            {
                scheduler.Unregister(scheduled);
            }
        }

        private IBasicScheduler GetNextScheduler()
        {
            var scheduler = _schedulers[_currentSchedulerIndex];
            _currentSchedulerIndex = (_currentSchedulerIndex + 1) % _schedulers.Count;
            return scheduler;
        }

        /// <summary>
        /// Dispose it.
        /// </summary>
        public void Dispose()
        {
            foreach (var scheduler in _schedulers)
            {
                scheduler.Dispose();
            }
        }
    }
}
