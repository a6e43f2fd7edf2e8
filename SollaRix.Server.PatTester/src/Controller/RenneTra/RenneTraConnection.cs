/*
 * Manages a set of client connections keyed by channel configuration and merges their connection
 * states into one boolean stream. Adding a client subscribes to its state, so any change makes the
 * combined flag be evaluated again. Removing a client unsubscribes it before disposing it. Pause,
 * resume and channel-type changes are passed on to the matching clients.
 */
using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using SollaRix.Server.Contract.Connections;

namespace SollaRix.Server.PatTester.Controller.RenneTra;

/// <summary>
/// Keeps one client connection per channel stream in <see cref="Registry"/>; it is connected
/// while at least one of them is.
/// </summary>
public class RenneTraConnection : IRenneTraConnection
{
    private readonly Func<RenneTraChannelConfig, IRenneTraClientConnection> _createClientConnection;
    private readonly BehaviorSubject<bool> _isConnected = new(false);
    private readonly ConcurrentDictionary<RenneTraChannelConfig, IDisposable> _stateSubscriptions = new();

    public RenneTraConnection(Func<RenneTraChannelConfig, IRenneTraClientConnection> createClientConnection)
    {
        _createClientConnection = createClientConnection;
    }

    public ConcurrentDictionary<RenneTraChannelConfig, IRenneTraClientConnection> Registry { get; } = new();

    public bool IsStarted { get; private set; }

    public bool IsConnected => Registry.Values.Any(c => c.IsConnected == RenneTraClientConnectionState.Connected);

    public IObservable<bool> IsConnectedObservable => _isConnected.DistinctUntilChanged();

    public async Task AddConnectionAsync(RenneTraChannelConfig channelConfig)
    {
        var connection = _createClientConnection(channelConfig);
        // A config that is already registered keeps its existing client; the newly created client
        // is disposed without being started, and the call returns.
        if (!Registry.TryAdd(channelConfig, connection))
        {
            await connection.DisposeAsync().ConfigureAwait(false);
            return;
        }

        // Every state change of any client publishes the combined state, and IsConnectedObservable
        // passes it on only when the value flips.
        _stateSubscriptions[channelConfig] = connection.IsConnectedObservable.Subscribe(_ => _isConnected.OnNext(IsConnected));
        IsStarted = true;
        await connection.StartAsync().ConfigureAwait(false);
    }

    public async Task RemoveConnectionAsync(RenneTraChannelConfig channelConfig)
    {
        if (_stateSubscriptions.TryRemove(channelConfig, out var subscription))
        {
            subscription.Dispose();
        }

        if (Registry.TryRemove(channelConfig, out var connection))
        {
            await connection.DisposeAsync().ConfigureAwait(false);
            // The combined state is published again after removal, because the removed client may
            // have been the only connected one.
            _isConnected.OnNext(IsConnected);
        }
    }

    public Task PauseConnectionAsync(RenneTraChannelConfig channelConfig) =>
        Registry.TryGetValue(channelConfig, out var connection) ? connection.PauseAsync() : Task.CompletedTask;

    public Task ResumeConnectionAsync(RenneTraChannelConfig channelConfig) =>
        Registry.TryGetValue(channelConfig, out var connection) ? connection.ResumeAsync() : Task.CompletedTask;

    public void ChangeChannelType(Guid channelId, ChannelType channelType)
    {
        foreach (var (config, connection) in Registry.Where(i => i.Key.ChannelId == channelId))
        {
            connection.SetChannelType(channelType);
        }
    }

    public async ValueTask DisposeAsync()
    {
        // The keys are copied first because RemoveConnectionAsync changes the registry during the
        // loop.
        foreach (var config in Registry.Keys.ToArray())
        {
            await RemoveConnectionAsync(config).ConfigureAwait(false);
        }

        IsStarted = false;
        // Completing the subject ends every IsConnectedObservable subscription.
        _isConnected.OnCompleted();
    }
}
