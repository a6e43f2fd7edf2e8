namespace SollaRix.Server.Contract;

/// <summary>
/// Which aggregate a repository is created for (its type and id). Compared by value: the
/// repository factory caches one repository per configuration.
/// </summary>
public record AggregateRepositoryConfiguration(Type Type, Guid AggregateId);
