/*
 * Relays an experiment's live results in memory, from a registered producer to the clients
 * subscribed to the same key. Producers are stored by dispatcher key with a live flag. Consumers
 * are stored by a client key that carries a dispatcher key, and every fan-out scans all consumers
 * for that key. SetProducerLiveAsync and DispatchAsync do nothing until the producer is
 * registered. FinishAsync removes the producer and every consumer of its key, then tells each
 * consumer it has finished.
 */
using System.Collections.Concurrent;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Saga.ExperimentLiveData;
using SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;

namespace SollaRix.Server.Tools;

/// <summary>
/// Hands the live data of one experiment cell from its producer to every client registered for it.
/// </summary>
public class ExperimentLiveDispatcher<TData> : ILiveDispatcher<TData, ExperimentLiveDispatcherKey>
{
    /// <summary>
    /// Having a key here means the producer is registered, and the value is its live flag.
    /// </summary>
    private readonly ConcurrentDictionary<ExperimentLiveDispatcherKey, bool> _producers = new();
    private readonly ConcurrentDictionary<ClientKey<ExperimentLiveDispatcherKey>, ClientCallback<TData>> _consumers = new();

    public Task<bool> RegisterProducerAsync(ExperimentLiveDispatcherKey key, bool isLive) =>
        Task.FromResult(_producers.TryAdd(key, isLive));

    public async Task<bool> SetProducerLiveAsync(ExperimentLiveDispatcherKey key)
    {
        if (!_producers.ContainsKey(key))
            return false;

        _producers[key] = true;
        // The callbacks go one after another to a snapshot of the matching consumers, taken when
        // ConsumersOf ran.
        foreach (var callback in ConsumersOf(key))
            await callback.IsLiveChangedCallback(true).ConfigureAwait(false);
        return true;
    }

    public Task<bool> UnregisterProducerAsync(ExperimentLiveDispatcherKey key) =>
        Task.FromResult(_producers.TryRemove(key, out _));

    public Task<DispatcherState> GetProducerStateAsync(ExperimentLiveDispatcherKey key) =>
        Task.FromResult(new DispatcherState(_producers.TryGetValue(key, out var isLive), isLive));

    /// <summary>
    /// A second registration under the same client key returns false, and the first callback stays.
    /// </summary>
    public Task<bool> RegisterConsumerAsync(ClientKey<ExperimentLiveDispatcherKey> key, ClientCallback<TData> callback) =>
        Task.FromResult(_consumers.TryAdd(key, callback));

    public Task<bool> UnregisterConsumerAsync(ClientKey<ExperimentLiveDispatcherKey> key) =>
        Task.FromResult(_consumers.TryRemove(key, out _));

    /// <summary>
    /// Returns false and drops the result when no producer is registered. Consumers get results
    /// whether or not the producer was marked live.
    /// </summary>
    public async Task<bool> DispatchAsync(ExperimentLiveDispatcherKey key, TData result)
    {
        if (!_producers.ContainsKey(key))
            return false;

        foreach (var callback in ConsumersOf(key))
            await callback.AppendCallback(result).ConfigureAwait(false);
        return true;
    }

    public async Task FinishAsync(ExperimentLiveDispatcherKey key)
    {
        _producers.TryRemove(key, out _);
        // ToList copies the matching entries first, so the loop does not enumerate the dictionary
        // it removes from. Each consumer is removed before its FinishedCallback is awaited.
        foreach (var consumer in _consumers.Where(item => Equals(item.Key.DispatcherKey, key)).ToList())
        {
            _consumers.TryRemove(consumer.Key, out _);
            await consumer.Value.FinishedCallback().ConfigureAwait(false);
        }
    }

    private List<ClientCallback<TData>> ConsumersOf(ExperimentLiveDispatcherKey key) =>
        _consumers.Where(item => Equals(item.Key.DispatcherKey, key)).Select(item => item.Value).ToList();
}
