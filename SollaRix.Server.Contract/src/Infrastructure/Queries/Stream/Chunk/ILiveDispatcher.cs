namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;

public interface ILiveDispatcher<TData, TKey>
{
    /// <summary>
    /// Registriert den Datentransfer und erstellt einen LastRecordCache(bei LiveTransfer) oder ein Channel(bei nicht LiveTransfer). Registrierung der Quelle.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="isLive"></param>
    /// <returns></returns>
    Task<bool> RegisterProducerAsync(TKey key, bool isLive);

    /// <summary>
    /// Setzt die Gesamtdatenübertragung auf Liveswitching (bei nicht LiveTransfer). 
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    Task<bool> SetProducerLiveAsync(TKey key);

    /// <summary>
    /// UnregisterProducerAsync removes the source registered with RegisterProducerAsync.
    /// </summary>
    Task<bool> UnregisterProducerAsync(TKey key);
    Task<DispatcherState> GetProducerStateAsync(TKey key);
    /// <summary>
    /// Consumers are keyed per client so that several can follow one producer.
    /// </summary>
    Task<bool> RegisterConsumerAsync(ClientKey<TKey> key, ClientCallback<TData> callback);
    Task<bool> UnregisterConsumerAsync(ClientKey<TKey> key);

    /// <summary>
    /// The bool reports whether the data was accepted for this key.
    /// </summary>
    Task<bool> DispatchAsync(TKey key, TData result);
    /// <summary>
    /// Marks the producer's stream as complete.
    /// </summary>
    Task FinishAsync(TKey key);
}
