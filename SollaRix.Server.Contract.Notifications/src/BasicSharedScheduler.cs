/*
 * Runs one background polling loop that calls ProcessAsync on every registered processor
 * concurrently, waits for all of them, and then pauses before the next round unless at least one
 * reported more pending work. Registration adds to a shared bag under a lock. Unregistration
 * builds a new bag without the processor and swaps it in, so a round that has already enumerated
 * the old bag still runs it. A processor that throws is logged and counted as having no more work.
 * Disposal clears the bag and sets the stop flag, which the loop checks only between rounds.
 */
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;
using SollaRix.Server.Utils.Common.Extensions;

namespace SollaRix.Server.Contract.Notifications
{
    public class BasicSharedScheduler : IDisposable
    {
        private ConcurrentBag<IScheduledProcessor> _scheduledProcessors = new();
        private readonly object _registrationLock = new();
        private bool _isStopped;
        private readonly ILogger _logger;

        public BasicSharedScheduler(ILogger logger)
        {
            _logger = logger;

            // run in background until disposed
            Task loop = LoopAsync();
            loop.DoNotWait(logger, "Processor scheduling");
        }

        public virtual void Register(IScheduledProcessor actor)
        {
            lock (_registrationLock)
            {
                _scheduledProcessors.Add(actor);
            }
        }

        public virtual void Unregister(IScheduledProcessor actor)
        {
            lock (_registrationLock)
            {
                var validIncomingMessagesProcessors = new ConcurrentBag<IScheduledProcessor>(
                    _scheduledProcessors.Where(a => a != actor));
                Interlocked.Exchange(ref _scheduledProcessors, validIncomingMessagesProcessors);
            }
        }

        private async Task LoopAsync()
        {
            while (!_isStopped)
            {
                // ToArray enumerates the current bag at once, starting every processor's work
                // before any of them is awaited.
                var incomingMessagesProcessingTasks = _scheduledProcessors.Select(async processing =>
                {
                    try
                    {
                        return await processing.ProcessAsync().ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, "Unhandled exception in scheduled processor {Processor}", processing.GetType().Name);
                        return false;
                    }
                })
                .ToArray();
                var incomingMessagesResults = await Task.WhenAll(incomingMessagesProcessingTasks).ConfigureAwait(false);
                // A single true result makes the next round start without the base 50 ms pause;
                // with no processors the results are empty and the pause applies.
                bool hasMoreMessages = incomingMessagesResults.Any(hasMore => hasMore);
                await DelayLoopAsync(hasMoreMessages).ConfigureAwait(false);
            }
        }

        protected virtual async Task DelayLoopAsync(bool hasMoreMessages)
        {
            if (!hasMoreMessages)
            {
                await Task.Delay(50).ConfigureAwait(false);
            }
        }

        public void Dispose()
        {
            _scheduledProcessors.Clear();
            _isStopped = true;
        }
    }
}
