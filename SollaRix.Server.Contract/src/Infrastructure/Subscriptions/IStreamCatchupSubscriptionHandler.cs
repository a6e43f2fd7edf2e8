/*
 * Subscribes to one stream from a save point and hands events to the processor in lists, not one
 * by one. Only eventProcessor is required in RegisterAsync; the other callbacks are optional and
 * default to null. timeSpanToBuffer defaults to TimeSpan.Zero. The two counters expose how many
 * events are available and how many are processed.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;

namespace SollaRix.Server.Contract.Infrastructure.Subscriptions;

public interface IStreamCatchupSubscriptionHandler : ISubscriptionHandler, IDisposable
{
   Task StartAsync(PositionSavePoint savePoint, Guid streamId, string name, TimeSpan timeSpanToBuffer= default);

   Task RegisterAsync(
      Func<IList<PositionWithStreamData>, Task> eventProcessor, 
      Func<PositionSavePoint, Task>? positionUpdater = null,
      Func<Task>? startBatchCallback = null,
      Func<Task>? endBatchCallback = null,
      Func<Task>? isLiveCallback = null,
      Func<PositionWithStreamData, Task>? hasFooter = null);

   long NumberOfEventsAvailable { get; }
   long NumberOfEventsProcessed { get; }
   void Stop();
}
