/*
 * Pushes stream events for one measurement id into a caller-supplied observer. StartAsync takes no
 * save point.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;

namespace SollaRix.Server.Contract.Infrastructure.Subscriptions;

public interface IStreamVolatileSubscriptionHandler : ISubscriptionHandler, IDisposable
{
   Task StartAsync(IObserver<IStreamEvent> eventObserver, Guid measurementId, string name);
   void Stop();
}
