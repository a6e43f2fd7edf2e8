namespace SollaRix.Server.Eventstore.Persistance.Commands;

/// <summary>
/// Cache key of one record's event list: equal for the same record type and id.
/// </summary>
public record AggregateRepositoryCacheKey(Type Type, Guid AggregateId);
