/*
 * Wraps one stream client so that items are handled strictly one at a time and are acknowledged
 * only after their handler finishes. Each handled item is queued, and the queue is drained
 * straight away unless the connection is paused. Resuming drains whatever built up during the
 * pause. The connection state combines the client's own connected flag with the Connecting and
 * Disconnecting steps this class publishes itself.
 */
using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using SollaRix.Server.Contract.Connections;
using RenneTra.Client;
using RenneTra.Shared.Data;

namespace SollaRix.Server.PatTester.Controller.RenneTra;

/// <summary>
/// Receives one channel's stream: each item goes to the handler and is acknowledged after it, so
/// the stream sends more. While paused, received items wait unacknowledged until resumed.
/// </summary>
public class RenneTraClientConnection : IRenneTraClientConnection
{
    private readonly IStreamClient _streamClient;
    private readonly Func<StreamItem, ChannelType, Task> _handleItem;
    /// <summary>
    /// Starts as Disconnected, so a new subscriber gets the current state at once.
    /// </summary>
    private readonly BehaviorSubject<RenneTraClientConnectionState> _state = new(RenneTraClientConnectionState.Disconnected);
    private readonly ConcurrentQueue<StreamItem> _toAcknowledge = new();
    /// <summary>
    /// Lets only one drain loop run at a time, so ResumeAsync and ReceiveAsync never acknowledge
    /// items concurrently.
    /// </summary>
    private readonly SemaphoreSlim _lock = new(1, 1);
    private IDisposable? _subscriptions;
    private ChannelType _channelType;

    public RenneTraClientConnection(IStreamClient streamClient, ChannelType channelType, Func<StreamItem, ChannelType, Task> handleItem)
    {
        _streamClient = streamClient;
        _channelType = channelType;
        _handleItem = handleItem;
    }

    public RenneTraClientConnectionState IsConnected => _state.Value;

    public bool IsPaused { get; private set; }

    public int ItemsToAcknowledgeCount => _toAcknowledge.Count;

    /// <summary>
    /// Drops repeats, so a client reporting Connected twice yields one notification.
    /// </summary>
    public IObservable<RenneTraClientConnectionState> IsConnectedObservable => _state.DistinctUntilChanged();

    public async Task StartAsync()
    {
        _state.OnNext(RenneTraClientConnectionState.Connecting);
        // FromAsync defers each ReceiveAsync call until Concat subscribes to it, and Concat waits
        // for the previous call to finish, so handlers never overlap and run in arrival order.
        _subscriptions = new System.Reactive.Disposables.CompositeDisposable(
            _streamClient.ConnectionStateObservable.Subscribe(c =>
                _state.OnNext(c.IsConnected ? RenneTraClientConnectionState.Connected : RenneTraClientConnectionState.Disconnected)),
            _streamClient.StreamItemObservable
                .Select(item => Observable.FromAsync(() => ReceiveAsync(item)))
                .Concat()
                .Subscribe());
        await _streamClient.StartAsync(CancellationToken.None).ConfigureAwait(false);
    }

    private async Task ReceiveAsync(StreamItem item)
    {
        await _handleItem(item, _channelType).ConfigureAwait(false);
        // Queued even when not paused; while paused the queue grows and ItemsToAcknowledgeCount
        // shows the backlog.
        _toAcknowledge.Enqueue(item);
        if (!IsPaused)
        {
            await AcknowledgeAsync().ConfigureAwait(false);
        }
    }

    private async Task AcknowledgeAsync()
    {
        await _lock.WaitAsync().ConfigureAwait(false);
        try
        {
            // Keeps dequeuing until empty, so it also sends items enqueued while the loop is
            // running.
            while (_toAcknowledge.TryDequeue(out var item))
            {
                await _streamClient.AcknowledgeStreamItemAsync(item).ConfigureAwait(false);
            }
        }
        finally
        {
            _lock.Release();
        }
    }

    public Task PauseAsync()
    {
        IsPaused = true;
        return Task.CompletedTask;
    }

    public Task ResumeAsync()
    {
        IsPaused = false;
        return AcknowledgeAsync();
    }

    /// <summary>
    /// Applies to items handled from now on, since ReceiveAsync reads the field on each call.
    /// </summary>
    public void SetChannelType(ChannelType channelType) => _channelType = channelType;

    public async ValueTask DisposeAsync()
    {
        _state.OnNext(RenneTraClientConnectionState.Disconnecting);
        _subscriptions?.Dispose();
        await _streamClient.DisposeAsync().ConfigureAwait(false);
        _state.OnNext(RenneTraClientConnectionState.Disconnected);
        // Completing the subject ends all state subscriptions after the final Disconnected.
        _state.OnCompleted();
    }
}
