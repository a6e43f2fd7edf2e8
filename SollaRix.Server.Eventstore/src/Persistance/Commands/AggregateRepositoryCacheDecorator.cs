using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SollaRix.Server.Eventstore.Persistance.Commands; 

/// <summary>
/// Decorator that caches each record's event list by record type and id in front of another
/// repository, and forwards everything else to it.
/// </summary>
public class AggregateRepositoryCacheDecorator : IAggregateRepository {
    private readonly IMemoryCache _cache;
    private readonly ILogger<AggregateRepositoryCacheDecorator> _logger;
    private readonly IAggregateRepository _inner;

    public AggregateRepositoryCacheDecorator(ILogger<AggregateRepositoryCacheDecorator> logger, IAggregateRepository inner, IMemoryCache cache) {
        _logger = logger;
        _inner = inner;
        _cache = cache;
    }

    public void Dispose() => _inner.Dispose();
    
    public Task<IList<IAggregateEvent>> GetEventsAsync<T>(Guid id) where T : AggregateBase 
        => GetEventsAsync(typeof(T), id);

    /// <summary>
    /// Reads up to a version number are not cached, so they always go to the inner repository.
    /// </summary>
    public Task<IList<IAggregateEvent>> GetEventsAsync<T>(Guid id, long versionNumber) where T : AggregateBase
        => _inner.GetEventsAsync<T>(id, versionNumber);

    public async Task<IList<IAggregateEvent>> GetEventsAsync(Type type, Guid id) {
        var key = new AggregateRepositoryCacheKey(type, id);
        // A hit returns the cached list instance itself; PersistAsync never changes a cached list,
        // it caches a longer copy, so lists already handed out stay as they were.
        if (_cache.TryGetValue(key, out IList<IAggregateEvent> events)) {
            _logger.LogTrace("Returning {Count} Events for Aggregate {Type}", events.Count, type.Name);
            return events;
        }
        
        events = await _inner.GetEventsAsync(type, id)
            .ConfigureAwait(false);
        // Cached for one minute after a miss; the entry then drops and the next read reloads the
        // full history.
        _cache.Set(key, events, TimeSpan.FromMinutes(1));
        return events;
    }

    public Task<IList<IAggregateEvent>> GetAllEventsAsync<T>(Guid id) where T : AggregateBase
        => GetAllEventsAsync(typeof(T), id);

    public Task<IList<IAggregateEvent>> GetAllEventsAsync(Type type, Guid id)
        => _inner.GetAllEventsAsync(type, id);

    public Task<PersistanceResult> PersistAsync<T>(T aggregate) where T : AggregateBase
        => PersistAsync(aggregate, aggregate.GetType());

    public async Task<PersistanceResult> PersistAsync(AggregateBase aggregate, Type type) {
        var result = await _inner.PersistAsync(aggregate, type)
            .ConfigureAwait(false);
        // A failed persist leaves the cache as it was.
        if (!result.IsSuccessful) return result;
        
        var key = new AggregateRepositoryCacheKey(type, aggregate.Id);
        // Only a list a read has cached is extended; with no entry nothing is cached here, so the
        // next read loads the full history rather than only the newly persisted events.
        if (!_cache.TryGetValue(key, out List<IAggregateEvent>? cached)) return result;
        // Appends to a copy, since the cached list is the same object earlier readers received.
        cached = new List<IAggregateEvent>(cached);
        cached.AddRange(result.PersistedEvents);
        // Set replaces the entry, again for one minute, after which the next read reloads it.
        _cache.Set(key, cached, TimeSpan.FromMinutes(1));
        return result;
    }

    public Task<PersistanceResult> DeleteAsync<T>(T response) where T : AggregateBase {
        // The key uses the static type T, while PersistAsync<T> keys by the runtime type, so a
        // call through a base type leaves the other entry in place.
        var key = new AggregateRepositoryCacheKey(typeof(T), response.Id);
        _cache.Remove(key);
        return _inner.DeleteAsync(response);
    }

    public Task<PersistanceResult> CopyAsync<T>(Guid sourceId, Guid destinationId, IDictionary<Type, Func<IAggregateEvent, IAggregateEvent>> converters) where T : AggregateBase 
        => _inner.CopyAsync<T>(sourceId, destinationId, converters);

    public Task<PersistanceResult> CopyAsync<T>(IList<IAggregateEvent> events, Guid destinationId, IDictionary<Type, Func<IAggregateEvent, IAggregateEvent>> converters) where T : AggregateBase
        => _inner.CopyAsync<T>(events, destinationId, converters);

    public Task ImportEventsAsync(Guid id, IList<IAggregateEvent> aggregateEvents, Type type)
        => _inner.ImportEventsAsync(id, aggregateEvents, type);

    public Task<bool> ExistsAsync<T>(Guid id) where T : AggregateBase {
        var key = new AggregateRepositoryCacheKey(typeof(T), id);
        // A cached entry counts as existing only when it holds events; a read of an unknown id
        // caches an empty list.
        if (_cache.TryGetValue(key, out IList<IAggregateEvent> events) && events.Count > 0) {
            return Task.FromResult(true);
        }
        return _inner.ExistsAsync<T>(id);
    }
    
    public Task<long> LastVersionNumberAsync<T>(Guid id) where T : AggregateBase
        => LastVersionNumberAsync(typeof(T), id);

    public Task<long> LastVersionNumberAsync(Type type, Guid id)
        => _inner.LastVersionNumberAsync(type, id);

    public Task TakeSnapshotAsync<T>(T aggregate) where T : AggregateBase
        => _inner.TakeSnapshotAsync(aggregate);
}
