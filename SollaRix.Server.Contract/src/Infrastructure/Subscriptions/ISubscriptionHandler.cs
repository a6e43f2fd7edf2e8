namespace SollaRix.Server.Contract.Infrastructure.Subscriptions;

/// <summary>
/// Common root of the event store subscriptions (catch-up and volatile, on aggregates or on
/// streams).
/// </summary>
public interface ISubscriptionHandler
{
}
