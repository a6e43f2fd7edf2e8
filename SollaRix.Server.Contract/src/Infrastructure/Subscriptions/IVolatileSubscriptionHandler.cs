/*
 * Subscribes to aggregate events without a save point. It dispatches to per-type handlers, sends
 * unhandled events to NotProcessedCallback, and reports state through changeStateAsync.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Contract.Infrastructure.Subscriptions;

public interface IVolatileSubscriptionHandler : ISubscriptionHandler, IDisposable
{
   Task StartAsync(ProjectionSettings settings, Func<ReadModelStateEnum, Task> changeStateAsync);
   Func<IAggregateEvent, Task>? NotProcessedCallback { get; set; }
   void Stop();
   void RegisterEventHandler<TEvent>(Func<TEvent, Task> action) where TEvent : IAggregateEvent;
}
