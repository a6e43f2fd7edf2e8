/*
 * Runs a message-driven actor. Tell, TellAsync and AskAsync fill a bounded mailbox, and a
 * BasicActorScheduler takes one message at a time and passes it to ProcessFromQueueAsync. Handlers
 * are stored per exact message type. They come from methods marked with ActorHandlerAttribute,
 * found by reflection, or from Register, RegisterBatch and RegisterQuery. A message runs alone or
 * in a batch with the same-type messages behind it, and its outcome returns through the message's
 * Callback or OnException. Dispose detaches the actor from the scheduler, closes the mailbox and
 * fails asks still queued.
 */
using NorraVio.Core.Extensions;
using Microsoft.Extensions.Logging;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Channels;

namespace NorraVio.Core.Actors
{
    public abstract class Actor : IDisposable, IScheduledProcessing
    {
        private readonly bool _foreignScheduler;
        private readonly BasicActorScheduler _scheduler;
        /// <summary>
        /// Maps each message type to its handler. Lookups use the exact runtime type, so a message
        /// of a derived type doesn't reach a handler registered for its base type. Registering the
        /// same type twice keeps the last handler.
        /// </summary>
        private readonly IDictionary<Type, ActorHandlerRegistration> _dictionary = new Dictionary<Type, ActorHandlerRegistration>();
        /// <summary>
        /// Holds up to 16,000 messages; when it is full, WriteAsync waits for room and TryWrite
        /// returns false. SingleReader declares that reads are never concurrent; they come from
        /// this actor's processing and from Dispose.
        /// </summary>
        private readonly Channel<ActorMessage> _messageChannel = System.Threading.Channels.Channel.CreateBounded<ActorMessage>(new BoundedChannelOptions(16_000)
        {
            FullMode = BoundedChannelFullMode.Wait,
            SingleReader = true,
            SingleWriter = false,
        });

        protected bool MetricsEnabled = false;
        protected readonly MetricsCollector Metrics = new();
        /// <summary>
        /// The <see cref="ActorMessage"/> being processed, null when idle
        /// </summary>
        public ActorMessage? CurrentOrLastProcessedMessage { get; set; }

        public Channel<ActorMessage> Channel => _messageChannel;

        /// <summary>
        /// Without a scheduler argument the actor creates its own, which it disposes in Dispose; a
        /// scheduler passed in is left running.
        /// </summary>
        public Actor(ILogger logger, BasicActorScheduler? scheduler = null)
        {

            if (scheduler != null)
            {
                _scheduler = scheduler;
                _foreignScheduler = true;
            }
            else
            {
                _scheduler = new(logger);
            }

            _scheduler.Register(this);

            // Runs from the base constructor, but GetType returns the derived type, so handler
            // methods declared on the subclass are found.
            RegisterHandlers();
        }
        public void RegisterHandlers()
        {
            var methods = this.GetType()
                                           .GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                                           .Where(m => m.GetCustomAttributes(typeof(ActorHandlerAttribute), false).Length > 0)
                                           .ToList();

            foreach (var method in methods)
            {
                RegisterHandlerMethod(method);
            }
        }

        private void RegisterHandlerMethod(MethodInfo methodInfo)
        {
            var parameters = methodInfo.GetParameters();
            if (parameters.Length != 1)
            {
                throw new ArgumentException($"Handler method {methodInfo.Name} must have exactly one parameter.");
            }

            Type parameterType = parameters[0].ParameterType;

            Type? genericArgument = null;
            var interfaceType = parameterType
                .GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IControllerRequestFor<>));

            if (interfaceType != null)
            {
                genericArgument = interfaceType.GetGenericArguments()[0];
            }

            var returnType = methodInfo.ReturnType;

            // A handler returning Task becomes a Register<T> call, found by name among non-public
            // instance methods and closed over the parameter type; CreateDelegate binds a Func<T,
            // Task> to this instance.
            if (returnType == typeof(Task))
            {
                // Register the action-like handler
                typeof(Actor)
                    .GetMethod("Register", BindingFlags.Instance | BindingFlags.NonPublic)!
                    .MakeGenericMethod(parameterType)
                    .Invoke(this, new object?[] { methodInfo.CreateDelegate(typeof(Func<,>).MakeGenericType(parameterType, typeof(Task)), this) });
            }
            else if (returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(Task<>))
            {
                // A Task<R> handler needs the request interface, whose argument picks
                // RegisterQuery's response type: a method taking a request for int and returning
                // Task<int> becomes RegisterQuery<request, int>. CreateDelegate throws if R
                // differs from that argument.
                if (genericArgument == null)
                {
                    throw new NotSupportedException("The parameter must implement " + typeof(IControllerRequestFor<>).Name);
                }

                // Register the query-like handler
                typeof(Actor)
                    .GetMethod(nameof(RegisterQuery), BindingFlags.Instance | BindingFlags.NonPublic)!
                    .MakeGenericMethod(parameterType, genericArgument)
                    .Invoke(this, new object?[] { methodInfo.CreateDelegate(typeof(Func<,>).MakeGenericType(parameterType, typeof(Task<>).MakeGenericType(genericArgument)), this) });
            }
            else
            {
                throw new NotSupportedException($"Handler method {methodInfo.Name} has unsupported return type {returnType}. Task and Task<> are supported.");
            }
        }
        /// <summary>
        /// Order matters here. Unregistering first stops the scheduler from picking this actor
        /// again. Completing the writer makes later writes fail before the leftover messages are
        /// drained.
        /// </summary>
        public void Dispose()
        {
            _scheduler.Unregister(this);

            if (!_foreignScheduler)
            {
                _scheduler.Dispose();
            }
            _messageChannel.Writer.TryComplete();

            OnDispose();
            // Discards any queued messages; pending asks among them are failed through their
            // OnException callback.
            while (_messageChannel.Reader.TryRead(out var pending))
            {
                pending.OnException?.Invoke(new ObjectDisposedException(GetType().Name));
            }

            CurrentOrLastProcessedMessage = null;
        }

        public virtual void OnDispose()
        {
        }

        /// <summary>
        /// Wraps an action-like handler so the registration returns null. ExpectedReturnType stays
        /// null and BatchSize 0, so messages take the single path and a typed ask for this type
        /// fails the return-type check.
        /// </summary>
        protected void Register<T>(Func<T, Task> handler)
        {
            _dictionary[typeof(T)] = new ActorHandlerRegistration(
                    (async o =>
                    {
                        await handler((T)o).ConfigureAwait(false);
                        return null;
                    }),
                    null,
            0);
        }

        /// <summary>
        /// Any batchSize of 1 or more sends this type through the batch path. The wrapper receives
        /// an object array and casts each element to T.
        /// </summary>
        protected void RegisterBatch<T>(Func<T[], Task> handler, int batchSize = 50)
        {
            _dictionary[typeof(T)] = new ActorHandlerRegistration(
                    (async o =>
                    {
                        await handler(((object[])o).Cast<T>().ToArray()).ConfigureAwait(false);
                        return null;
                    })
            , null, batchSize);
        }

        /// <summary>
        /// A query returns its result through the message callback; only for non-batch registrations
        /// </summary>
        protected void RegisterQuery<T, TResponse>(Func<T, Task<TResponse>> handler)
            where T : IControllerRequestFor<TResponse>
        {
            _dictionary[typeof(T)] = new ActorHandlerRegistration(
                    async o => await handler((T)o).ConfigureAwait(false), typeof(TResponse), 0);
        }

        /// <summary>
        /// Entry point for the scheduler. Failures rethrown below this point land in the catch and
        /// reach OnException with a text context instead of the message.
        /// </summary>
        public async Task ProcessFromQueueAsync(ActorMessage message)
        {
            try
            {
                PrintMessageForDebugging(message);

                if (message.Message == null)
                {
                    OnException(message, new Exception("Message is null"));
                }

                // An unregistered type is reported only to the actor's OnException override; the
                // message's own Callback and OnException aren't invoked on this path.
                if (!_dictionary.TryGetValue(message.Message.GetType(), out var registration))
                {
                    OnException(message, new NotSupportedException("No handler found for " + message.Message?.GetType().FullName));
                    return;
                }

                if (registration.BatchSize >= 1)
                {
                    await ProcessBatchAsync(message, registration).ConfigureAwait(false);
                }
                else
                {
                    await ProcessSingleAsync(message, registration).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                OnException($"Failed handling actor message with {message.Message?.GetType().Name}", ex);
            }
        }

        /// <summary>
        /// CurrentOrLastProcessedMessage is set only while the handler runs and is reset to null in
        /// finally, so outside processing it reads null.
        /// </summary>
        private async Task ProcessSingleAsync(ActorMessage message, ActorHandlerRegistration registration)
        {
            try
            {
                Stopwatch stopwatch = Stopwatch.StartNew();
                CurrentOrLastProcessedMessage = message;
                await ProcessSingleMessageAsync(message, registration).ConfigureAwait(false);
                stopwatch.Stop();

                if (MetricsEnabled)
                {
                    // Keyed by message type name, so a 12 ms handler adds 12 to that name's
                    // counter. The queue length is printed only when the collector actually
                    // dumped, at most once per five seconds.
                    Metrics[message.Message?.GetType().Name ?? "n/a"].Add((int)stopwatch.ElapsedMilliseconds);
                    if (Metrics.DumpToConsoleSomeTime())
                        Console.WriteLine($"Queue Length: {_messageChannel.Reader.Count}");
                }
            }
            catch (Exception ex)
            {
                FireOnException(message, ex);
            }
            finally
            {
                CurrentOrLastProcessedMessage = null;
            }
        }

        /// <summary>
        /// The scheduler already took the first message, and this keeps reading while the next
        /// queued message has the same type and the batch is below BatchSize. With BatchSize 50 and
        /// A, A, B queued after the first A, the batch holds two A's and B waits for the next pass.
        /// </summary>
        private async Task ProcessBatchAsync(ActorMessage message, ActorHandlerRegistration registration)
        {
            try
            {
                List<ActorMessage> messages = [message];
                while (_messageChannel.Reader.TryPeek(out var nextMessage) && registration.BatchSize > messages.Count)
                {
                    if (nextMessage.Message?.GetType() != message.Message?.GetType())
                    {
                        break;
                    }
                    messages.Add(await _messageChannel.Reader.ReadAsync().ConfigureAwait(false));
                }

                Stopwatch stopwatch = Stopwatch.StartNew();
                CurrentOrLastProcessedMessage = message;
                await ProcessMultipleMessageAsync(messages, registration).ConfigureAwait(false);
                stopwatch.Stop();

                if (MetricsEnabled)
                {
                    Metrics[(message.Message?.GetType().Name ?? "n/a") + "/Batch"].Add((int)stopwatch.ElapsedMilliseconds);
                    Metrics[(message.Message?.GetType().Name ?? "n/a") + "/BatchSize"].Add(messages.Count);
                    if (Metrics.DumpToConsoleSomeTime())
                        Console.WriteLine($"Queue Length: {_messageChannel.Reader.Count}");
                }
            }
            catch (Exception ex)
            {
                FireOnException(message, ex);
            }
            finally
            {
                CurrentOrLastProcessedMessage = null;
            }
        }
        /// <summary>
        /// Receives failures that no message's own OnException absorbed, with either the
        /// ActorMessage or a text describing the context.
        /// </summary>
        protected abstract void OnException(object message, Exception exception);

        private void PrintMessageForDebugging(ActorMessage message)
        {
        }

        private void FireOnException(object context, Exception e)
        {
            OnException(context, e);
        }

        /// <summary>
        /// A typed ask anywhere in the batch fails the whole batch before the handler runs.
        /// </summary>
        private async Task ProcessMultipleMessageAsync(List<ActorMessage> messages, ActorHandlerRegistration registration)
        {
            if (messages.Count == 0)
            {
                return;
            }

            try
            {
                foreach (var msg in messages)
                {
                    if (msg.CallbackReturnType != null)
                    {
                        throw new Exception("Callback type not allowed for batch messages. Message type " + msg.Message?.GetType().Name);
                    }
                }

                await registration.Function(messages.Select(i => i.Message).ToArray()).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Each message's OnException gets the same exception. The rethrow also reports it
                // once to the actor through ProcessBatchAsync, with the first message as context.
                foreach (var msg in messages)
                {
                    msg.OnException?.Invoke(ex);
                }
                throw;
            }

            // On success every message's Callback gets null, so an untyped ask inside a batch
            // completes with null.
            foreach (var msg in messages)
            {
                msg.Callback?.Invoke(null!);
            }
        }

        private async Task ProcessSingleMessageAsync(ActorMessage message, ActorHandlerRegistration registration)
        {
            if (message.Message == null)
            {
                return;
            }

            try
            {
                // Only typed asks set CallbackReturnType, so Tell messages and untyped asks skip
                // this check. A typed ask for int fails without running the handler if it meets a
                // RegisterQuery for string or a Register handler whose expected type is null.
                if (message.CallbackReturnType != null && message.CallbackReturnType != registration.ExpectedReturnType)
                {
                    var exception = new Exception($"Requested type {message.CallbackReturnType} does not match target type from registration {registration.ExpectedReturnType}");
                    if (message.OnException is { } onException)
                    {
                        onException(exception);
                        return;
                    }
                    else
                        throw exception;
                }
                var result = await (registration.Function(message.Message)).ConfigureAwait(false);

                if (message.Callback is { } callBack)
                    callBack(result);
            }
            catch (Exception ex)
            {
                // A failure goes to the message's OnException when one is set, which completes an
                // ask. Otherwise it is rethrown for ProcessSingleAsync to pass to the actor's
                // OnException.
                if (message.OnException is { } onException)
                    onException(ex);
                else
                    throw;
            }
        }

        /// <summary>
        /// Will not succeed if queue is full. Try not to use
        /// </summary>
        /// <param name="message"></param>
        [Obsolete("Will not succeed if queue is full. Try not to use")]
        public void Tell(object message)
        {
            if (message == null)
                return;
            // A failed write is reported to OnException with a text context, and the message is
            // lost.
            if (!_messageChannel.Writer.TryWriteTwice(new ActorMessage
            {
                Message = message,
                Callback = null,
            }))
            {
                OnException("Could not write message to actor mailbox", new Exception("Could not write message"));
            }
        }

        /// <summary>
        /// Waits for mailbox space instead of dropping. Once Dispose has completed the writer,
        /// WriteAsync throws ChannelClosedException.
        /// </summary>
        public async ValueTask TellAsync(object message)
        {
            if (message == null)
                return;
            await _messageChannel.Writer.WriteAsync(new ActorMessage
            {
                Message = message,
                Callback = null,
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends message and may drop it if queue if full instead of awaiting free space
        /// </summary>
        /// <param name="message">Message to send</param>
        /// <param name="mayDrop">If true, will drop message if already full queue.</param>
        /// <returns>Returns false if message dropped</returns>
        public async ValueTask<bool> TellAsync(object message, bool mayDrop)
        {
            if (message == null)
                return false;
            if (mayDrop)
            {
                // TryWrite fails when the mailbox holds 16,000 messages, and also after Dispose.
                // Either way OnDrop sees the message and the result is false.
                var dropped = !_messageChannel.Writer.TryWrite(new ActorMessage
                {
                    Message = message,
                    Callback = null,
                });
                if (dropped)
                {
                    await OnDrop(message).ConfigureAwait(false);
                }
                return !dropped;
            }

            await _messageChannel.Writer.WriteAsync(new ActorMessage
            {
                Message = message,
                Callback = null,
            }).ConfigureAwait(false);
            return true;
        }

        protected virtual ValueTask OnDrop(object message)
        {
            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Callback and OnException complete the task, so the caller resumes once the scheduler has
        /// processed the message. No CallbackReturnType is sent, so the return-type check is
        /// skipped and a Register handler answers with null.
        /// </summary>
        public async Task<object> AskAsync(object message, TimeSpan? timeout = null)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));

            // Created without RunContinuationsAsynchronously, so the awaiting caller may continue
            // inline on the thread running the scheduler loop.
            var completionSource = new TaskCompletionSource<object>();

            await _messageChannel.Writer.WriteAsync(new ActorMessage
            {
                Message = message,

                Callback = o =>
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
                OnException = e =>
                {
                    completionSource.SetException(e);
                }
            }).ConfigureAwait(false);

            // On timeout WaitAsync throws TimeoutException, but the message stays queued and its
            // handler still runs later. A null timeout waits indefinitely.
            return await completionSource.Task.WaitAsync(timeout ?? Timeout.InfiniteTimeSpan).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends typeof(TResponse) as CallbackReturnType, which must equal the registration's
        /// expected type or the ask fails. The callback casts the boxed result back to TResponse.
        /// </summary>
        public async Task<TResponse> AskAsync<T, TResponse>(T message, TimeSpan? timeout = null)
            where T : IControllerRequestFor<TResponse>
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));

            var completionSource = new TaskCompletionSource<TResponse>();

            await _messageChannel.Writer.WriteAsync(new ActorMessage
            {
                Message = message,
                CallbackReturnType = typeof(TResponse),
                Callback = o =>
                {
                    try
                    {
                        completionSource.SetResult((TResponse)o);
                    }
                    catch (Exception e)
                    {
                        completionSource.SetException(e);
                    }
                },
                OnException = e =>
                {
                    completionSource.SetException(e);
                }
            }).ConfigureAwait(false);

            return await completionSource.Task.WaitAsync(timeout ?? Timeout.InfiniteTimeSpan).ConfigureAwait(false);
        }
    }
}
