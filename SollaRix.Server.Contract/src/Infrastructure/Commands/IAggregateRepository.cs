/*
 * Event store access for aggregates. It reads event lists by aggregate id, optionally from a
 * version number, and it persists, deletes, copies and imports them. It also checks existence,
 * reports the last version number and takes snapshots. Generic methods take the aggregate type as
 * a type argument, while the Type overloads serve callers that only know it at run time. As an
 * IDisposable, it must be disposed by its owner.
 */
namespace SollaRix.Server.Contract.Infrastructure.Commands;

public interface IAggregateRepository : IDisposable
{
	Task<IList<IAggregateEvent>> GetEventsAsync<T>(Guid id) where T : AggregateBase;

	Task<IList<IAggregateEvent>> GetEventsAsync<T>(Guid id, long versionNumber) where T : AggregateBase;

	Task<IList<IAggregateEvent>> GetEventsAsync(Type type, Guid id);

	Task<IList<IAggregateEvent>> GetAllEventsAsync<T>(Guid id) where T : AggregateBase;

	Task<IList<IAggregateEvent>> GetAllEventsAsync(Type type, Guid id);

	Task<PersistanceResult> PersistAsync<T>(T aggregate) where T : AggregateBase;

	Task<PersistanceResult> PersistAsync(AggregateBase aggregate, Type type);

	Task<PersistanceResult> DeleteAsync<T>(T response) where T : AggregateBase;
	/// <summary>
	/// The converters are keyed by Type and turn one event into another while copying to the
	/// destination id.
	/// </summary>
	Task<PersistanceResult> CopyAsync<T>(Guid sourceId, Guid destinationId, IDictionary<Type, Func<IAggregateEvent, IAggregateEvent>> converters) where T : AggregateBase;

	Task<PersistanceResult> CopyAsync<T>(IList<IAggregateEvent> events, Guid destinationId, IDictionary<Type, Func<IAggregateEvent, IAggregateEvent>> converters) where T : AggregateBase;

    Task ImportEventsAsync(Guid id, IList<IAggregateEvent> aggregateEvents, Type type);
    
    Task<bool> ExistsAsync<T>(Guid id) where T : AggregateBase;

    Task<long> LastVersionNumberAsync<T>(Guid id) where T : AggregateBase;
    Task<long> LastVersionNumberAsync(Type type, Guid id);
    Task TakeSnapshotAsync<T>(T aggregate) where T : AggregateBase;
}
