#nullable disable
namespace SollaRix.Server.Utils.Server.Actors
{
    using System.Collections.Concurrent;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Threading.Channels;
    using Microsoft.Extensions.Logging;
    using SollaRix.Server.Utils.Common.Actors;
    using SollaRix.Server.Utils.Common.Json;
    using SollaRix.Server.Utils.Common.Metrics;
    using SollaRix.Server.Utils.Server.Actors.Monitoring;
    using SollaRix.Server.Utils.Server.Actors.Scheduling;

    /// <summary>
    /// Represents an actor that processes messages asynchronously using a message channel.
    /// </summary>
    /// <remarks>
    /// The Actor class provides a message-processing mechanism with support for registration of message handlers,
    /// bounded and unbounded message queueing, and integration with a scheduler. Messages are processed in FIFO
    /// order, and the actor can be extended with custom monitoring logic. This class is designed for scenarios
    /// such as implementing the actor model in concurrent applications, background processing, or simulation engines.
    /// </remarks>
    /// <typeparam name="TMonitoringState">
    /// The type of state object returned by the actor's monitoring query methods.
    /// </typeparam>
    public abstract class Actor<TMonitoringState>
        : IDisposable, IScheduledProcessing<ActorMessage>
    {
        /// <summary>
        /// Specifies the maximum number of items allowed in the queue. Once this capacity is reached, further attempts to add items may fail or block until space is available.
        /// </summary>
        protected const int QueueCapacity = 10_000;

        /// <summary>
        /// Represents the upper threshold for the queue's nearly full state. When the queue size reaches this value, the system can optimize performance or take actions to prevent overflow.
        /// </summary>
        protected const int QueueAlmostFullLimit = 8_000;

        /// <summary>
        /// Represents the lower threshold used to determine whether the queue is nearly empty.
        /// </summary>
        protected const int QueueAlmostEmptyLimit = 2_000;

        /// <summary>
        /// Maps the exact runtime type of a message to its handler; a message of a derived type
        /// finds no entry unless that type was registered itself.
        /// </summary>
        private readonly IDictionary<Type, ActorHandlerRegistration> _dictionary = new Dictionary<Type, ActorHandlerRegistration>();
        /// <summary>
        /// Capacity 10,000 with Wait mode: a full inbox makes WriteAsync wait and TryWrite return
        /// false. SingleReader holds because only the scheduler loop reads.
        /// </summary>
        private readonly Channel<ActorMessage> _messageChannel = Channel.CreateBounded<ActorMessage>(
            new BoundedChannelOptions(QueueCapacity)
            {
                FullMode = BoundedChannelFullMode.Wait,
                SingleReader = true,
                SingleWriter = false,
            });

        /// <summary>
        /// Represents data structure to measure different metrics, mainly: (i) Tell/Ask/..., (ii) Time needed for processing specific messages.
        /// </summary>
        public readonly MetricsCollector Metrics = new MetricsCollector();

        /// <summary>
        /// Specifies whether to measure durations for Tell, Ask, and Message Processing or not.
        /// </summary>
        protected bool MetricsEnabled;

        /// <summary>
        /// Responsible for handling actor state queries.
        /// </summary>
        public ActorStateQueryModule ActorState { get; } = new();

        /// <summary>
        /// Specifies whether the scheduler was provided externally and is therefore not owned by the actor.
        /// </summary>
        private readonly bool _foreignScheduler;

        /// <summary>
        /// Originally owned scheduler is used externally and if none was provided then internally. Managed automatically during init/dispose.
        /// </summary>
        protected readonly IBasicScheduler Scheduler;

        /// <summary>
        /// Handles any uncaught exceptions that derived classes did not handle.
        /// </summary>
        /// <param name="message">The original message that was being processed when the exception occurred.</param>
        /// <param name="exception">The exception to be handled.</param>
        protected abstract void OnException(object message, Exception exception);

        /// <summary>
        /// Initializes a new instance of the Actor class with the specified logger and optional scheduler.
        /// </summary>
        /// <param name="logger">The logger used to record messages and diagnostics for the actor. Cannot be null.</param>
        /// <param name="scheduler">
        /// An optional basic scheduler to use for scheduling tasks. If not specified, a default scheduler is created using the provided logger.
        /// </param>
        public Actor(ILogger logger, IBasicScheduler scheduler = null)
        {
            // Logger is assigned before the scheduler is created, but a default BasicScheduler
            // starts its loop before Register, so the actor can be polled as soon as it is
            // registered.
            this.Logger = logger;

            // A scheduler passed in is shared and owned by the caller; the flag stops Dispose from
            // disposing it.
            if (scheduler != null)
            {
                this.Scheduler = scheduler;
                _foreignScheduler = true;
            }
            else
            {
                this.Scheduler = new BasicScheduler(logger);
            }

            // Registration comes last, so the scheduler can only poll a fully built actor. Fields
            // of a derived class are not yet set by its own constructor at this point.
            this.Scheduler.Register(this);
        }

        /// <summary>
        /// Gets the logger instance used for recording log messages within this class.
        /// </summary>
        protected ILogger Logger { get; }

        /// <summary>
        /// Gets the channel reader for receiving messages sent to this actor.
        /// </summary>
        public ChannelReader<ActorMessage> ChannelReader => _messageChannel.Reader;

        /// <summary>
        /// Gets or sets the message that is currently being processed or was processed last.
        /// </summary>
        public ActorMessage CurrentOrLastProcessedMessage { get; set; }

        /// <summary>
        /// Determines whether the actor's message queue has reached or nearly reached its maximum capacity.
        /// </summary>
        /// <remarks>
        /// Use this method to check for potential message queue saturation before attempting to enqueue new messages.
        /// This can help prevent message loss or processing delays due to an overloaded queue.
        /// Thread safety is guaranteed through the use of thread-friendly operations.
        /// </remarks>
        /// <returns>
        /// <c>true</c> if the message queue is above its predefined almost-full threshold;
        /// otherwise, <c>false</c>.
        /// </returns>
        public bool IsQueueAlmostFull()
        {
            // Strictly greater, so at exactly 8,000 queued messages the queue is not yet reported
            // as almost full.
            return _messageChannel.Reader.Count > QueueAlmostFullLimit;
        }

        /// <summary>
        /// Determines whether the queue is nearly empty.
        /// </summary>
        /// <returns>
        /// true if the queue is nearly empty; otherwise, false.
        /// </returns>
        public bool IsQueueAlmostEmpty()
        {
            // Strictly less, so 1,999 queued messages counts as almost empty but 2,000 does not.
            return _messageChannel.Reader.Count < QueueAlmostEmptyLimit;
        }

        /// <summary>
        /// Releases all resources used by the actor and stops message processing.
        /// </summary>
        public void Dispose()
        {
            if (this.Scheduler != null)
            {
                // The actor leaves the scheduler first, so no new SchedulerCheckAsync starts
                // against it during teardown. A check already running may still finish.
                this.Scheduler.Unregister(this);
            }

            // Only a scheduler this actor created itself is disposed, so a shared scheduler keeps
            // serving other actors.
            if (!_foreignScheduler)
            {
                this.Scheduler.Dispose();
            }

            // TryComplete stops further writes: Tell then fails, and WriteAsync from TellAsync or
            // AskAsync throws. Messages already queued stay readable until the loop below drains
            // them.
            _messageChannel.Writer.TryComplete();
            // OnDispose runs after the writer is completed, so an override cannot enqueue new
            // work.
            this.OnDispose();

            // Clear queue.
            while (_messageChannel.Reader.TryRead(out var pending))
            {
                pending.OnException?.Invoke(new ObjectDisposedException(this.GetType().Name));
            }

            // Pending Ask calls whose messages were drained are failed through their OnException
            // callback.
            this.CurrentOrLastProcessedMessage = null;
        }

        /// <summary>
        /// Called when the object is being disposed. Override this method to perform custom cleanup actions before the object is finalized.
        /// </summary>
        public virtual void OnDispose()
        {
        }

        /// <summary>
        /// Registers a handler function to process messages of the specified type when they are received.
        /// </summary>
        /// <remarks>
        /// If a handler is already registered for the specified message type, it will be replaced with the new handler.
        /// The handler function is invoked for each message of type <typeparamref name="T"/> that arrives in the channel.
        /// </remarks>
        /// <typeparam name="T">
        /// The type of message to handle. Only messages of this type will be processed by the specified handler.
        /// </typeparam>
        /// <param name="handler">
        /// A function that takes a message of type <typeparamref name="T"/> as its parameter and returns a Task. This function is
        /// called for each message of type <typeparamref name="T"/> received.
        /// </param>
        protected void Register<T>(Func<T, Task> handler)
        {
            // Registering the same message type again replaces the earlier handler. Plain handlers
            // always report null, so an Ask on such a message completes with null.
            _dictionary[typeof(T)] = new ActorHandlerRegistration(
                async (object o) =>
            {
                await handler((T)o).ConfigureAwait(false);
                return null;
            });
        }

        /// <summary>
        /// Registers a handler function to process batches of messages of the specified type.
        /// </summary>
        /// <remarks>
        /// If a handler is already registered for the specified type, it will be replaced with the new handler.
        /// The handler function is invoked with an array of messages that have been collected up to the specified batch size or when the messages are not of the specified type anymore.
        /// </remarks>
        /// <typeparam name="T">
        /// The type of message to handle in batches. Only messages of this type will be processed by the specified handler.
        /// </typeparam>
        /// <param name="handler">
        /// A function that takes an array of messages of type <typeparamref name="T"/> and returns a Task. This function is
        /// called whenever a batch of messages of type <typeparamref name="T"/> is processed.
        /// </param>
        protected void RegisterBatch<T>(Func<T[], Task> handler, int batchSize = 50)
        {
            // A batch size of 1 or more sends this type down the batching path in
            // ProcessFromQueueAsync. Messages of this type cannot be used with the typed AskAsync.
            _dictionary[typeof(T)] = new ActorHandlerRegistration(
                async (object o) =>
            {
                // The batch arrives as object[]; Cast<T> throws InvalidCastException if an element
                // is not a T.
                await handler(((object[])o).Cast<T>().ToArray()).ConfigureAwait(false);
                return null;
            },
                batchSize: batchSize);
        }

        /// <summary>
        /// Registers a query handler that processes requests of the specified type and returns a response.
        /// </summary>
        /// <remarks>
        /// If a handler is already registered for the specified type, it will be replaced by the new handler.
        /// </remarks>
        /// <typeparam name="T">
        /// The type of request handled by the registered query function. Must implement IControllerRequestFor&lt;TResponse&gt;.
        /// </typeparam>
        /// <typeparam name="TResponse">
        /// The type of response returned by the registered query function.
        /// </typeparam>
        /// <param name="handler">
        /// A function that processes a request of type T and returns a Task containing the response. This parameter cannot
        /// be null.
        /// </param>
        protected void RegisterQuery<T, TResponse>(Func<T, Task<TResponse>> handler)
            where T : IControllerRequestFor<TResponse>
        {
            // The response type is stored so the typed AskAsync can compare it with
            // CallbackReturnType before running the handler.
            _dictionary[typeof(T)] = new ActorHandlerRegistration(
                async (object o) => { return await handler((T)o).ConfigureAwait(false); },
                typeof(TResponse));
        }

        /// <summary>
        /// Responsible for processing message from the queue.
        /// </summary>
        /// <param name="message">
        /// Message to process.
        /// </param>
        [MethodImpl(MethodImplOptions.AggressiveOptimization)]
        public async Task ProcessFromQueueAsync(ActorMessage message)
        {
            if (this.Logger.IsEnabled(LogLevel.Trace))
            {
                try
                {
                    // Serializing the message content can throw; the catch keeps a logging failure
                    // from stopping the message from being processed.
                    this.Logger.LogTrace("Processing message {MessageType} from queue. Content: {Content}", message.Message?.GetType().Name, message.Message?.SerializeObjectWithApplicationOptions());
                }
                catch (Exception e)
                {
                    this.Logger.LogWarning("Error while logging message content for {MessageType}. Error: {ErrorMessage}", message.Message?.GetType().Name, e.Message);
                }
            }

            // Tell and TellAsync drop null and AskAsync rejects it, so only a message built
            // directly can reach this with null content. The exception goes to the scheduler, not
            // to OnException.
            if (message.Message == null)
            {
                throw new Exception("Message is null");
            }

            // An unregistered type throws here, before any try block, so OnException is not called
            // and an Ask callback never runs; the caller's timeout ends the wait.
            if (!_dictionary.TryGetValue(message.Message.GetType(), out var registration))
            {
                throw new NotSupportedException("No handler found for " + message.Message?.GetType().FullName);
            }

            // Batches form only from consecutive messages of the same type. For example, a batch
            // size of 50 with 120 queued messages of one type takes three passes: 50, 50, then 20.
            if (registration.BatchSize >= 1)
            {
                try
                {
                    var list = new List<ActorMessage> { message };
                    // TryPeek is used so the first message of another type stays in the queue for
                    // the next pass instead of being consumed.
                    while (_messageChannel.Reader.TryPeek(out var nextMessage) && registration.BatchSize > list.Count)
                    {
                        if (nextMessage.Message?.GetType() != message.Message?.GetType())
                        {
                            break;
                        }

                        // With a single reader, a peeked item is still present, so ReadAsync
                        // completes at once and returns the same message.
                        list.Add(await _messageChannel.Reader.ReadAsync().ConfigureAwait(false));
                    }

                    var sw = Stopwatch.StartNew();
                    // Only the first message of a batch is shown as current while the whole batch
                    // runs.
                    this.CurrentOrLastProcessedMessage = message;
                    await this.ProcessMultipleMessageAsync(list, registration).ConfigureAwait(false);
                    sw.Stop();
                    if (this.MetricsEnabled)
                    {
                        this.Metrics[(message.Message?.GetType().Name ?? "n/a") + "/Batch"].Add(sw.ElapsedMilliseconds);
                        this.Metrics[(message.Message?.GetType().Name ?? "n/a") + "/BatchSize"].Add(list.Count);
                    }
                }
                catch (Exception e)
                {
                    if (this.MetricsEnabled)
                    {
                        this.Metrics[(message.Message?.GetType().Name ?? "n/a") + "/Batch/Failed"].Add(1L);
                    }

                    // For a batch only the first message is passed to OnException; an error from
                    // the handler has already been passed to each message's OnException callback.
                    this.OnException(message, e);
                }
                finally
                {
                    this.CurrentOrLastProcessedMessage = null;
                }
            }
            else
            {
                try
                {
                    var sw = Stopwatch.StartNew();
                    this.CurrentOrLastProcessedMessage = message;
                    // ProcessSingleMessageAsync sends errors to the message's own OnException when
                    // it has one, so the catch below sees only errors from Tell messages.
                    await this.ProcessSingleMessageAsync(message, registration).ConfigureAwait(false);
                    sw.Stop();
                    if (this.MetricsEnabled)
                    {
                        this.Metrics[message.Message?.GetType().Name ?? "n/a"].Add(sw.ElapsedMilliseconds);
                    }
                }
                catch (Exception e)
                {
                    if (this.MetricsEnabled)
                    {
                        this.Metrics[(message.Message?.GetType().Name ?? "n/a") + "/Failed"].Add(1L);
                    }

                    this.OnException(message, e);
                }
                finally
                {
                    this.CurrentOrLastProcessedMessage = null;
                }
            }

            try
            {
                // The queue length after processing is passed on, so derived classes can decide on
                // cleanup from the backlog.
                await this.OnAfterProcessedSomeMessagesAsync(_messageChannel.Reader.Count).ConfigureAwait(false);
            }
            catch (Exception e2)
            {
                // A string stands in for the message here, because the failure belongs to no
                // single message.
                this.OnException("Handling on after processed some messages", e2);
            }
        }

        /// <summary>
        /// Triggered after some messages have been processed with the current queue size.
        /// Is used to coordinate cleanups in the actor system.
        /// </summary>
        /// <param name="newQueueSize">New queue size.</param>
        public virtual ValueTask OnAfterProcessedSomeMessagesAsync(int newQueueSize)
        {
            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Sends a message to the actor's message channel for fire-and-forget processing.
        /// </summary>
        /// <remarks>
        /// This method is thread-safe and can be called from multiple threads. If the message is null, it is ignored and not written to the channel.
        /// </remarks>
        /// <param name="message">The message to be sent to the actor. Passing null results in no action being taken.</param>
        public void Tell(object message)
        {
            if (message == null)
            {
                return;
            }

            if (this.MetricsEnabled)
            {
                this.Metrics["Tell"].Add(1L);
            }

            // On a full queue this blocks the calling thread for up to 2 seconds before retrying
            // once. A failed write is reported through OnException and the message is dropped.
            if (!_messageChannel.Writer.TryWriteTwice(
                new ActorMessage() { Message = message, Callback = null }))
            {
                this.OnException("Could not write message " + message.GetType().Name + " into the actor inbox", new Exception("Could not write message"));
            }
        }

        /// <summary>
        /// Asynchronously sends a message to the actor's message queue for processing.
        /// </summary>
        /// <remarks>
        /// If the specified message is null, the method returns without enqueuing anything.
        /// </remarks>
        /// <param name="message">The message to be sent to the actor. Must not be null; null messages are ignored.</param>
        /// <returns>
        /// A task that represents the asynchronous send operation.
        /// </returns>
        public async Task TellAsync(object message)
        {
            if (message == null)
            {
                return;
            }

            if (this.MetricsEnabled)
            {
                this.Metrics["TellAsync"].Add(1L);
            }

            // Unlike Tell, this waits asynchronously for queue space and throws once the channel
            // is completed.
            await _messageChannel.Writer.WriteAsync(
                new ActorMessage() { Message = message, Callback = null }).ConfigureAwait(false);
        }

        /// <summary>
        /// Asynchronously sends a request to the actor and waits for a response.
        /// </summary>
        /// <remarks>
        /// If the actor does not respond within the specified timeout, a TimeoutException is thrown.
        /// The method is thread-safe and can be called from multiple threads.
        /// </remarks>
        /// <param name="message">
        /// The message to send to the actor. Cannot be null.
        /// </param>
        /// <param name="timeout">
        /// An optional timeout for waiting for the actor's response. If not specified, the call waits indefinitely.
        /// </param>
        /// <returns>
        /// A task that represents the asynchronous operation. The task result contains the response from the actor.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown if the specified message is null.
        /// </exception>
        public async Task<object> AskAsync(object message, TimeSpan? timeout = null)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            if (this.MetricsEnabled)
            {
                this.Metrics["Ask"].Add(1L);
            }

            // Waiting for space is bounded by the timeout, and a -1 ms span means no limit. False
            // means the channel was completed, which ends in the exception below.
            if (await _messageChannel.Writer.WaitToWriteAsync().AsTask()
                .WaitAsync(timeout ?? TimeSpan.FromMilliseconds(-1)).ConfigureAwait(false))
            {
                // Continuations run synchronously on the actor thread, because this completion
                // source is created without RunContinuationsAsynchronously.
                var completionSource = new TaskCompletionSource<object>();

                // Between the wait and this write another writer can take the free slot, so this
                // write can still wait for space. That wait is not covered by the timeout.
                await _messageChannel.Writer.WriteAsync(
                    new ActorMessage()
                    {
                        Message = message,
                        Callback = (o) =>
                        {
                            try
                            {
                                completionSource.SetResult(o);
                            }
                            catch (Exception e)
                            {
                                completionSource.SetException(e);
                            }
                        },
                        OnException = (e) =>
                        {
                            completionSource.SetException(e);
                        },
                    }).ConfigureAwait(false);

                // The same timeout is used again for the reply, so the total wait can reach about
                // twice the given value. A timeout does not remove the queued message, and it may
                // still be processed.
                return await completionSource.Task.WaitAsync(timeout ?? TimeSpan.FromMilliseconds(-1)).ConfigureAwait(false);
            }

            throw new Exception("Could not ask with " + message.GetType().Name);
        }

        /// <summary>
        /// Asynchronously sends a request message to the actor and waits for a typed response.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the request message. Must implement IControllerRequestFor&lt;TResponse&gt;.
        /// </typeparam>
        /// <typeparam name="TResponse">
        /// The type of the response expected from the actor.
        /// </typeparam>
        /// <param name="message">
        /// The request message to send to the actor. Cannot be null.
        /// </param>
        /// <param name="timeout">
        /// An optional timeout for waiting for the actor's response. If not specified, the call waits indefinitely.
        /// </param>
        /// <returns>
        /// A task that represents the asynchronous operation. The task result contains the response from the actor.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown if the specified message is null.
        /// </exception>
        public async Task<TResponse> AskAsync<T, TResponse>(T message, TimeSpan? timeout = null) where T : IControllerRequestFor<TResponse>
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            if (this.MetricsEnabled)
            {
                this.Metrics["Ask"].Add(1L);
            }

            if (await _messageChannel.Writer.WaitToWriteAsync().AsTask()
                .WaitAsync(timeout ?? TimeSpan.FromMilliseconds(-1)).ConfigureAwait(false))
            {
                var completionSource = new TaskCompletionSource<TResponse>();

                // Setting CallbackReturnType makes the actor check the handler's registered
                // response type before running it.
                await _messageChannel.Writer.WriteAsync(
                    new ActorMessage()
                    {
                        Message = message,
                        CallbackReturnType = typeof(TResponse),
                        Callback = (o) =>
                        {
                            try
                            {
                                // A null result with a value-type TResponse makes this cast throw,
                                // and the caller then receives that exception.
                                completionSource.SetResult((TResponse)o);
                            }
                            catch (Exception e)
                            {
                                completionSource.SetException(e);
                            }
                        },
                        OnException = (e) =>
                        {
                            completionSource.SetException(e);
                        },
                    }).ConfigureAwait(false);

                return await completionSource.Task.WaitAsync(timeout ?? TimeSpan.FromMilliseconds(-1)).ConfigureAwait(false);
            }

            throw new Exception("Could not ask with " + message.GetType().Name);
        }

        private async Task ProcessMultipleMessageAsync(List<ActorMessage> messages, ActorHandlerRegistration registration)
        {
            if (messages.Count == 0)
            {
                return;
            }

            var list = messages.Select(i => i.Message).ToArray();
            try
            {
                foreach (var msg in messages)
                {
                    // Typed Ask messages are refused as a batch; the whole batch fails and every
                    // message in it gets the error.
                    if (msg.CallbackReturnType != null)
                    {
                        throw new Exception("Callback type not allowed for batch messages. Message type " + msg.Message?.GetType().Name);
                    }
                }

                var task = registration.Function(list);
                await task.ConfigureAwait(false);
            }
            catch (Exception e)
            {
                foreach (var msg in messages)
                {
                    msg.OnException?.Invoke(e);
                }

                throw;
            }

            foreach (var msg in messages)
            {
                msg.Callback?.Invoke(null);
            }
        }

        private async ValueTask ProcessSingleMessageAsync(ActorMessage message, ActorHandlerRegistration registration)
        {
            if (message.Message == null)
            {
                return;
            }

            try
            {
                // A plain AskAsync leaves CallbackReturnType null and skips this check, so it
                // accepts any handler, including one that answers null.
                if (message.CallbackReturnType != null && message.CallbackReturnType != registration.ExpectedReturnType)
                {
                    var e = new Exception($"Requested type {message.CallbackReturnType} does not match target type from registration {registration.ExpectedReturnType}");
                    if (message.OnException != null)
                    {
                        message.OnException(e);
                        return;
                    }
                    else
                    {
                        throw e;
                    }
                }

                var task = registration.Function(message.Message);
                var result = await task.ConfigureAwait(false);
                // A Tell message has no Callback, so the result is discarded.
                message.Callback?.Invoke(result);
            }
            catch (Exception e)
            {
                // If the requester has an OnException, the error goes only there and OnException
                // on the actor is not called.
                if (message.OnException != null)
                {
                    message.OnException(e);
                    return;
                }

                throw;
            }
        }

        /// <summary>
        /// Implements the scheduler contract, responsible for:
        /// (i) Checking the state of the queue.
        /// (ii) Calling queries.
        ///
        /// Should not be called manually, only by the scheduler.
        /// </summary>
        /// <returns>True, if it had anything to process</returns>
        public async ValueTask<bool> SchedulerCheckAsync()
        {
            // First: Process any pending state queries, then the message queue.
            if (await this.ActorState.ProcessOneAsync().ConfigureAwait(false))
            {
                // Returning after one round of state queries lets the next check look at queries
                // again before reading any message, so a steady stream of queries can hold back
                // the message queue.
                return true;
            }

            // At most one message is taken per check, but a batch handler may read more from the
            // queue in the same call.
            if (this.ChannelReader.TryRead(out var message))
            {
                await this.ProcessFromQueueAsync(message).ConfigureAwait(false);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Generates the monitoring state for this actor. Should not be used unless through well-known places like <see cref="MonitoringState"/>
        /// and similar.
        /// </summary>
        /// <returns>Generated state</returns>
        /// <exception cref="Exception">If the state query returned null.</exception>
        public async Task<TMonitoringState> GenerateMonitoringStateAsync()
        {
            // The query runs on the scheduler thread that processes messages, so the state is
            // built between messages, never during one.
            var query = await this.ActorState.QueryAsync(async () =>
            {
                return await this.GenerateStateAsync().ConfigureAwait(false);
            }).ConfigureAwait(false);

            // If the query was cancelled, QueryAsync returns default, which also ends in this
            // exception.
            if (query == null)
            {
                throw new Exception("Actor state query returned null");
            }

            return query;
        }

        /// <summary>
        /// Generates the monitoring state for this actor.
        /// </summary>
        protected abstract Task<TMonitoringState> GenerateStateAsync();
    }
}
