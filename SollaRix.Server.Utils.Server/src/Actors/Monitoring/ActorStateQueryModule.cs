#nullable disable
namespace SollaRix.Server.Utils.Server.Actors.Monitoring
{
    using System.Runtime;
    using System.Threading.Channels;

    /// <summary>
    /// System module responsible to handle actor monitoring queries.
    /// Any monitoring query is handled as a long running work promise and the whole processing must be returned even if the caller does not wait
    /// for the whole result. The module does not restrict any parallelism on the actors. The target actor is responsible to handle it in the correct (Single Thread vs Parallel)
    /// way.
    /// </summary>
    public sealed class ActorStateQueryModule : IActorPriorityWorkModule
    {
        private readonly Channel<Request> _channel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActorStateQueryModule"/> class.
        /// </summary>
        public ActorStateQueryModule()
        {
            // The queue is unbounded, so TryWrite only fails once the writer is completed, and
            // nothing here ever completes it.
            _channel = Channel.CreateUnbounded<Request>(new UnboundedChannelOptions()
            {
                SingleReader = true,
                SingleWriter = false
            });
        }

        /// <summary>
        /// Adds a state query producer. <see cref="Actor{TMonitoringState}"/> responsible for processing the query producer must explicitly handle it,
        /// can not assume that the caller does the processing.
        /// Both actor handlers and external code can process the query, for that ProcessOneAsync is intended. <see cref="Actor{TMonitoringState}"/> will call this function to process any query from the queue.
        /// </summary>
        /// <typeparam name="T">Result from the query producer.</typeparam>
        /// <param name="producer">State query producer.</param>
        /// <param name="ct">Cancellation token if the caller expects cancellations before the query producer is done.</param>
        /// <returns>Results, whenever the query is done.</returns>
        public Task<T> QueryAsync<T>(Func<Task<T>> producer, CancellationToken ct = default)
        {
            ArgumentNullException.ThrowIfNull(producer);

            // Continuations run asynchronously, so a caller's continuation cannot run inline on
            // the actor thread while queries are being processed.
            var tcs = new TaskCompletionSource<object>(
                TaskCreationOptions.RunContinuationsAsynchronously);

            // We wrap T into Task<object> by casting; consumers will cast back.
            async Task<object> Wrapper() => await producer().ConfigureAwait(false);

            // The query is enqueued before the cancellation is registered, so a token that is
            // already cancelled still leaves a request that will run.
            var ok = _channel.Writer.TryWrite(new Request(Wrapper, tcs));
            if (!ok)
            {
                throw new InvalidOperationException("Failed to enqueue state query");
            }

            if (ct.CanBeCanceled)
            {
                // Cancelling only abandons the wait; the producer still runs later and its result
                // is dropped by TrySetResult.
                ct.Register(static s => ((TaskCompletionSource<object>)s).TrySetCanceled(), tcs);
            }

            return tcs.Task.ContinueWith(
                t =>
            {
                if (t.IsCanceled)
                {
                    // A cancelled query returns default(T) instead of throwing, so callers must
                    // tell that apart from a real null result.
                    return default(T);
                }

                if (t.IsFaulted)
                {
                    // This throws the AggregateException itself, so callers see the original error
                    // wrapped one level deeper.
                    throw t.Exception;
                }

                return (T)t.Result;
            },
                CancellationToken.None,
                TaskContinuationOptions.ExecuteSynchronously,
                TaskScheduler.Default);
        }

        /// <summary>
        /// Must be processed by an actor. Never process it outside of an actor, otherwise it may lead to unknown thread issues.
        /// </summary>
        /// <returns>True, if it had anything to process.</returns>
        public async ValueTask<bool> ProcessOneAsync()
        {
            var did = false;
            // Every query queued at this moment is drained in one call, including ones added while
            // earlier queries run.
            while (_channel.Reader.TryRead(out var req))
            {
                did = true;
                try
                {
                    var result = await req.Producer().ConfigureAwait(false);
                    // TrySet is used because a cancelled request may already be completed, and
                    // setting it again must not throw.
                    req.TaskCompletionSource.TrySetResult(result);
                }
                catch (Exception ex)
                {
                    req.TaskCompletionSource.TrySetException(ex);
                }
            }

            return did;
        }

        private readonly struct Request
        {
            public readonly Func<Task<object>> Producer;

            public readonly TaskCompletionSource<object> TaskCompletionSource;

            public Request(Func<Task<object>> producer, TaskCompletionSource<object> taskCompletionSource)
            {
                this.Producer = producer;
                this.TaskCompletionSource = taskCompletionSource;
            }
        }
    }
}
