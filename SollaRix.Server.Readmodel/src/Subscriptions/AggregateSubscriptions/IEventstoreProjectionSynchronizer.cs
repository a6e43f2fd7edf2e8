/*
 * Declares one asynchronous method that takes projection settings and EventStore user credentials
 * to synchronize a projection.
 */
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using EventStore.ClientAPI.SystemData;

namespace SollaRix.Server.Readmodel.Subscriptions.AggregateSubscriptions;

public interface IEventstoreProjectionSynchronizer
{
    Task SynchronizeProjectionAsync(ProjectionSettings settings, UserCredentials userCredentials);
}
