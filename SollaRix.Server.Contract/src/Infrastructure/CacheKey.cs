namespace SollaRix.Server.Contract.Infrastructure;

/// <summary>
/// Key of a cached command or query result; compared by value so equal requests hit the same
/// cache entry.
/// </summary>
public record CacheKey(string TypeName, Guid AggregateId, long VersionNumber, Guid CorrelationId);
