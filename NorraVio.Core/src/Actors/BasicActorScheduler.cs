/*
 * Polls the mailboxes of registered actors from one background loop started in the constructor.
 * Each pass reads at most one message per actor and awaits its processing before moving to the
 * next actor. Actors sharing a scheduler therefore never run handlers concurrently, and a slow
 * handler delays them all. A pass that finds no messages sleeps 50 ms.
 */
using NorraVio.Core.Extensions;
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;

namespace NorraVio.Core.Actors
{
    public class BasicActorScheduler : IDisposable
    {
        private bool _isStopped;
        private ConcurrentBag<IScheduledProcessing> _actors = new();
        private readonly object _registrationLock = new();
        public BasicActorScheduler(ILogger logger)
        {
            LoopAsync().DoNotWait(logger, "Actor message scheduling");
        }

        public void Register(IScheduledProcessing actor)
        {
            lock (_registrationLock)
            {
                _actors.Add(actor);
            }
        }

        public void Unregister(IScheduledProcessing actor)
        {
            lock (_registrationLock)
            {
                // Swaps in a rebuilt bag without the actor; a pass already under way finishes over
                // the bag it began with.
                var newList = new ConcurrentBag<IScheduledProcessing>(_actors.Where(a => a != actor));
                Interlocked.Exchange(ref _actors, newList);
            }
        }

        private async Task LoopAsync()
        {
            while (!_isStopped)
            {
                var anyHadMessage = false;
                foreach (var actor in _actors)
                {
                    if (actor.Channel.Reader.TryRead(out var msg))
                    {
                        anyHadMessage = true;
                        await actor.ProcessFromQueueAsync(msg).ConfigureAwait(false);
                    }
                }
                if (anyHadMessage == false)
                {
                    // reduce CPU usage when no messages
                    await Task.Delay(50).ConfigureAwait(false);
                }
            }
        }

        public void Dispose()
        {
            _actors.Clear();
            // The loop stops at its next check of this flag.
            _isStopped = true;
        }
    }
}
