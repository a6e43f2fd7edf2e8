/*
 * Streams items from an IStream to one MQTT consumer, one item at a time. The constructor starts
 * ProcessNextItemAsync on the thread pool. That method waits for the next item, serializes it
 * together with the stream's current state, publishes it, and then stops at WaitingForAcknowledge.
 * AcknowledgeAsync counts the item, passes the acknowledgement to the stream and starts the next
 * run, so each item must be acknowledged before another is sent. Every state change is pushed to a
 * subject, and StateObservable delivers it on a dedicated event-loop thread. DisposeAsync cancels
 * the current run, waits for it to finish, and then emits Disposed before tearing down.
 */
using RenneTra.Server.Mqtt;
using RenneTra.Shared;
using RenneTra.Shared.Data;
using RenneTra.Shared.Data.Request;
using RenneTra.Shared.Data.Response;
using MessagePack;
using Microsoft.Extensions.Logging;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed

namespace RenneTra.Server
{
    public class ServerSession : IServerSession, IAsyncDisposable
    {
        private readonly IMqttServerConnection _serverConnection;

        private readonly ILogger<ServerSession> _logger;
        private readonly string _requestTopicName;
        private readonly string _responseTopicName;
        private readonly IStream _stream;
        /// <summary>
        /// Receives a snapshot on every LastState assignment. A Subject keeps no history, so a
        /// subscriber sees only the changes made after it subscribed.
        /// </summary>
        private readonly Subject<SessionState> _state = new Subject<SessionState>();
        /// <summary>
        /// Runs its work on a single dedicated thread, so observers get notifications in order and
        /// off the thread that changed the state.
        /// </summary>
        private readonly EventLoopScheduler _scheduler = new EventLoopScheduler();
        private readonly CancellationTokenSource _tokenSource = new CancellationTokenSource();
        private ulong _itemsTransferred;
        private SessionStateEnum _lastState;
        private StreamItem? _nextItem;
        /// <summary>
        /// Holds the most recent ProcessNextItemAsync run. Each acknowledgement replaces it, and
        /// DisposeAsync waits on whichever run is current.
        /// </summary>
        private Task _pendingTask;

        public ServerSession(SessionKey key, ILogger<ServerSession> logger, IStream stream, IMqttServerConnection serverConnection)
        {
            Key = key;
            _logger = logger;
            _stream = stream;
            _serverConnection = serverConnection;
            // For a stream named "orders", this gives "stream/response/orders" here and
            // "stream/request/orders" below.
            _responseTopicName = "stream/response/" + stream.StreamName;
            _requestTopicName = "stream/request/" + stream.StreamName;
            // The first item is requested as soon as the session is constructed, with no
            // acknowledgement needed.
            _pendingTask = Task.Run(() =>
            {
                return ProcessNextItemAsync(_tokenSource.Token);
            }, _tokenSource.Token);
        }

        public IObservable<SessionState> StateObservable => _state.ObserveOn(_scheduler);

        public SessionKey Key { get; }

        public SessionStateEnum LastState
        {
            get => _lastState;
            private set
            {
                _logger.LogTrace("{SessionKey} -> Session changing State: {LastState} to State: {State}", Key, _lastState, value);
                _lastState = value;
                // Skips notifying once DisposeAsync has disposed the subject, because OnNext on a
                // disposed subject would throw.
                if (!_state.IsDisposed)
                    _state.OnNext(new SessionState(_lastState, ItemsTransferred, _nextItem));
            }
        }

        public ulong ItemsTransferred => _itemsTransferred;

        public async ValueTask DisposeAsync()
        {
            LastState = SessionStateEnum.Disposing;
            // Cancelling ends a wait inside GetNextItem. The run then leaves through its catch
            // blocks and sets the state to Complete.
            _tokenSource.Cancel();
            _tokenSource.Dispose();

            if (_pendingTask is not null)
            {
                // Polls once a second instead of awaiting the task, and logs a warning on each
                // round until the current run finishes.
                while (!_pendingTask.IsCompleted)
                {
                    _logger.LogWarning("{SessionKey} -> Pending Process. Waiting...", Key);
                    await Task.Delay(1000).ConfigureAwait(false);
                }
            }

            LastState = SessionStateEnum.Disposed;
            _state.Dispose();
            // Queued behind the final notification so subscribers still receive it.
            _scheduler.Schedule(() => _scheduler.Dispose());
            _logger.LogInformation("{SessionKey} -> Disposed", Key);
        }

        public async Task AcknowledgeAsync(AcknowledgeRequest request)
        {
            _logger.LogTrace("{SessionKey} -> AcknowledgeAsync {Request}", Key, request);
            // Uses Interlocked because acknowledgements can arrive on a different thread from the
            // one that reads ItemsTransferred.
            Interlocked.Increment(ref _itemsTransferred);

            // Clears the item before acknowledging, so later state snapshots no longer carry the
            // item that was just acknowledged.
            _nextItem = null;
            await _stream.AcknowledgeSendingItemAsync(request).ConfigureAwait(false);
            // The next fetch starts only after the stream has accepted the acknowledgement, which
            // keeps at most one item in flight per session.
            _pendingTask = Task.Run(() =>
            {
                return ProcessNextItemAsync(_tokenSource.Token);
            }, _tokenSource.Token);
        }

        private async Task ProcessNextItemAsync(CancellationToken token)
        {
            try
            {
                // A run started by a late acknowledgement could begin after disposal. This check
                // returns without touching the stream.
                if (LastState == SessionStateEnum.Disposed)
                {
                    _logger.LogWarning("Cannot process Next on a Disposed Object");
                    return;
                }

                LastState = SessionStateEnum.WaitingForNewItems;
                var item = await GetNextItem(token).ConfigureAwait(false);

                _nextItem = item;

                if (_nextItem is not null)
                {
                    LastState = SessionStateEnum.Publishing;
                    // The generic argument makes IRenneTraResponse, not StreamResponse, the
                    // declared type that MessagePack serializes. The queue figures are read from
                    // the stream at the moment of publishing.
                    var content = MessagePackSerializer.Serialize<IRenneTraResponse>(
                        new StreamResponse(
                            new StreamName(_stream.StreamName),
                            _nextItem,
                            new StreamState(_stream.LastState.ItemsInQueue, _stream.LastState.BufferState, _stream.LastState.RateAddsPerSecond)), cancellationToken: token);
                    // ResponseTopic points the receiver at this stream's request topic.
                    var msg = new MessageToSend { Payload = content, Topic = _responseTopicName, ContentType = "application/msgpack", ResponseTopic = _requestTopicName };
                    _logger.LogTrace("{SessionKey} -> Publishing StreamItem", Key);
                    await _serverConnection.PublishAsync(msg).ConfigureAwait(false);
                    // The session stays in this state until AcknowledgeAsync starts the next run.
                    LastState = SessionStateEnum.WaitingForAcknowledge;
                }
                else
                {
                    // A null item means the stream reported that no more items will arrive, so the
                    // session ends.
                    LastState = SessionStateEnum.Complete;
                }
            }
            catch (ObjectDisposedException ode)
            {
                _logger.LogWarning("{SessionKey} -> Disposed, Message:{Message}", Key, ode.Message);
                LastState = SessionStateEnum.Complete;
            }
            catch (Exception ex)
            {
                LastState = SessionStateEnum.Complete;
                _logger.LogError(ex, "{SessionKey} -> Unhandled Exception", Key);
            }
        }

        private async ValueTask<StreamItem?> GetNextItem(CancellationToken token)
        {
            // A false result from the wait means the stream is finished, and the method then
            // returns null instead of reading.
            if (await _stream.WaitToReadStreamItemAsync(token).ConfigureAwait(false))
            {
                return await _stream.ReadStreamItemAsync(token).ConfigureAwait(false);
            }
            return null;
        }
    }
}
