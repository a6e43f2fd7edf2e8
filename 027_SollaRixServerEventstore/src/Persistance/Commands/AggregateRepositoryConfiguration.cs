namespace SollaRix.Server.Eventstore.Persistance.Commands;

/// <summary>
/// Names the record a repository is asked for; equal configurations share one repository.
/// </summary>
public record AggregateRepositoryConfiguration(Type Type, Guid AggregateId);
