/*
 * Subscribes to aggregate events from a save point, with per-type handlers registered through
 * RegisterEventHandler. Events with no handler go to NotProcessedCallback, the position updater
 * receives a long and a Guid, and StartAsync reports state changes through changeStateAsync.
 * IsLive tells whether the subscription is live.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Contract.Infrastructure.Subscriptions;

public interface ICatchupSubscriptionHandler : ISubscriptionHandler, IDisposable
{
   Func<IAggregateEvent, Task>? NotProcessedCallback { get; set; }
   void RegisterPositionUpdater(Func<long, Guid, Task> updater);
   void RegisterEventHandler<TEvent>(Func<TEvent, Task> action) where TEvent : IAggregateEvent;
   Task StartAsync(PositionSavePoint savePoint, ProjectionSettings settings, Func<ReadModelStateEnum, Task> changeStateAsync);
   void Stop();
   bool IsLive { get; }
}
