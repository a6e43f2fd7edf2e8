/*
 * Dispatches event-store events to per-type read-model handlers and tracks catch-up progress.
 * ProcessAsync maps each raw event's type name to a CLR type, counts it as handled or unhandled,
 * and passes it to ProcessEventAsync. That method runs the registered handler under the
 * transient-retry policy, or the NotProcessedCallback if no handler exists, then records the
 * position in LastSavePoint and through PositionUpdater. Progress is compared against the known
 * last event number and published through the mediator. The subscription switches to Live once
 * processed catches up with available.
 */
using EventStore.ClientAPI;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Registry;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Logging;
using SollaRix.Server.Contract.Logging.Diagram;
using SollaRix.Server.Contract.Notification.Internal.Readmodel;
using MediatR;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace SollaRix.Server.Readmodel.Subscriptions.AggregateSubscriptions
{
    public abstract class AggregateSubscriptionBase
    {
        private readonly ILogger _logger;
        private readonly IPolicyRegistry<CommandPolicyEnum> _policyRegistry;
        private readonly bool _savePosition;
        private readonly IMediator _mediator;
        /// <summary>
        /// Maps the type name stored on each event to the CLR type it is deserialized as; a name
        /// missing here ends up counted as unhandled.
        /// </summary>
        private readonly IDictionary<string, Type> _typeResolver;
        /// <summary>
        /// Despite the names, both fields hold event numbers rather than counts: the highest known
        /// event number and the last processed one. ProcessAsync compares them to decide when to go
        /// live.
        /// </summary>
        private long _numberOfEventsAvailable;
        private long _numberOfEventsProcessed;

        /// <summary>
        /// Holds one handler per event type; RegisterEventHandler uses Add, so registering a second
        /// handler for the same type throws.
        /// </summary>
        private readonly Dictionary<Type, SubscriptionRegistration> _subscriptionRegistrations = new();
        /// <summary>
        /// Rewritten after every processed event when positions are saved, so a restart can resume
        /// from the last completed event.
        /// </summary>
        protected readonly PositionSavePoint LastSavePoint = new();

        protected AggregateSubscriptionBase(IDictionary<string, Type> typeResolver, ILogger logger,  IPolicyRegistry<CommandPolicyEnum> policyRegistry, bool savePosition, IMediator mediator)
        {
            _typeResolver = typeResolver;
            _logger = logger;
            _policyRegistry = policyRegistry;
            _savePosition = savePosition;
            _mediator = mediator;
            // Until a derived class assigns a name, logs and progress notifications report
            // "Unknown".
            SubscriptionName = "Unknown";
        }

        protected long CountOfHandledEvents { get; private set; } = 0;
        protected long CountOfUnhandledEvents { get; private set; } = 0;
        
        protected string SubscriptionName { get; set; }
        public bool IsLive { get; private set; }

        /// <summary>
        /// IsLive is set before the callback is awaited, so a second call made while the state
        /// change is running does not announce Live again.
        /// </summary>
        protected async Task SetLiveAsync(Func<ReadModelStateEnum, Task> changeStateAsync)
        {
            if (IsLive) return;
            IsLive = true;
            await changeStateAsync(ReadModelStateEnum.Live).ConfigureAwait(false);
        }

        protected IMediator Mediator => _mediator;
        /// <summary>
        /// Invoked without a null check whenever positions are saved, so it must be assigned before
        /// the first event arrives.
        /// </summary>
        protected Func<long, Guid, Task> PositionUpdater { get; set; }
        /// <summary>
        /// Receives converted events that have no registered handler; when it is null, those events
        /// are only logged.
        /// </summary>
        public Func<IAggregateEvent, Task>? NotProcessedCallback { get; set; }
        
        

        /// <summary>
        /// Chooses one of three paths: a registered handler run under retry, the
        /// NotProcessedCallback, or neither. On every path it saves the position when _savePosition
        /// is set, so unhandled events still advance the save point.
        /// </summary>
        private async Task ProcessEventAsync(UnSerializedEvent unSerializedEvent, long position, string streamName)
        {
            var stopwatch = DateTimeOffset.Now;
            
            var type = unSerializedEvent.Type;
            var skipped = true;

            
            if (_subscriptionRegistrations.ContainsKey(type))
            {
                var @event = unSerializedEvent.ConvertToIAggregateEvent();

                var registration = _subscriptionRegistrations[type];

                async Task EventAction()
                {
                    try
                    {
                        _logger.LogDiagramArrow(@event.CorrelationId, @event.GetType().Name,  "Event", @event.Identification.TypeName, @event.Identification.AggregateId.ToString(),registration.TargetType, "", @event);

                        await registration.Action(@event).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Error processing Event. Type: {EventTye}, Readmodel: {ReadModel} , SourceStream: http://localhost:2113/web/index.html#/streams/{StreamName}/{Position}",
                            type.Name, SubscriptionName, streamName, position);
                        // Rethrowing lets the retry policy see the failure; every attempt is
                        // logged separately.
                        throw;
                    }
                }
                // If the policy gives up, the exception propagates before the position is saved,
                // so a restart from LastSavePoint delivers this event again.
                await _policyRegistry.Get<IAsyncPolicy>(CommandPolicyEnum.RetryTransient).ExecuteAsync(EventAction)
                    .ConfigureAwait(false);

                if (_savePosition)
                {
                    LastSavePoint.Position = position;
                    LastSavePoint.LastProcessedId = @event.EventId;
                    
                    await PositionUpdater(position, @event.EventId).ConfigureAwait(false);
                }
               
                // Only the handler path logs Skipped as false; the callback path below still logs
                // true.
                skipped = false;
                
                _logger.LogDebug("Event: {Type}, ReadModel: {SubscriptionName}, StreamName:{StreamName}, Skipped: {Skipped}, TimeSpan:{TimeSpan}, Event:{@Event}",
                    type.Name, SubscriptionName, unSerializedEvent.StreamName, skipped, (DateTimeOffset.Now - stopwatch).TotalMilliseconds, @event);
                
            }
            else
            {
                if (NotProcessedCallback != null)
                {
                    var @event = unSerializedEvent.ConvertToIAggregateEvent();
                    await NotProcessedCallback(@event).ConfigureAwait(false);

                    if (_savePosition)
                    {
                        LastSavePoint.Position = position;
                        LastSavePoint.LastProcessedId = @event.EventId;
                        
                        await PositionUpdater(position, @event.EventId).ConfigureAwait(false);
                    }
                    
                    _logger.LogDebug("Event: {Type}, ReadModel: {SubscriptionName}, StreamName:{StreamName}, Skipped: {Skipped}, TimeSpan:{TimeSpan}, Event:{@Event}",
                        type.Name, SubscriptionName, unSerializedEvent.StreamName, skipped,
                        (DateTimeOffset.Now - stopwatch).TotalMilliseconds, @event);
                }
                else
                {
                    if (_savePosition)
                    {
                        LastSavePoint.Position = position;
                        // No event was converted on this path, so a fresh random Guid stands in as
                        // the processed id.
                        LastSavePoint.LastProcessedId = Guid.NewGuid();
                        await PositionUpdater(position, LastSavePoint.LastProcessedId).ConfigureAwait(false);
                    }
                    _logger.LogDebug("Event: {Type}, ReadModel: {SubscriptionName}, StreamName:{StreamName}, Skipped: {Skipped}, TimeSpan:{TimeSpan}",
                        type.Name, SubscriptionName, unSerializedEvent.StreamName, skipped, (DateTimeOffset.Now - stopwatch).TotalMilliseconds);
                    
                }
            }
        }

        /// <summary>
        /// Stores a delegate that casts the base event back to T; the name of the calling type is
        /// kept alongside it.
        /// </summary>
        public void RegisterEventHandler<T>(Func<T, Task> action) where T : IAggregateEvent
        {
            var caller = CallerHelper.GetCallingType().Name;
            _subscriptionRegistrations.Add(typeof(T), new SubscriptionRegistration(x => action((T)x), caller));
        }

        /// <summary>
        /// Events that cannot be typed are counted and dropped without reaching ProcessEventAsync.
        /// Typed events are processed first, and only then is progress published and the live check
        /// made, so a failed handler leaves the counters unchanged.
        /// </summary>
        protected async Task ProcessAsync(ResolvedEvent resolvedEvent, Func<ReadModelStateEnum, Task> changeStateAsync)
        {
            Type? type = null;
            try
            {
                // The indexer throws on unknown type names, which the catch below logs. An event
                // with a null Event body leaves type null and is counted as unhandled without a
                // log entry.
                if (resolvedEvent.Event != null) type = _typeResolver[resolvedEvent.Event.EventType];
            }
            catch (Exception ex)
            {
                _logger.LogError(ex,"Unable to Resolve Type from Event. Event: {@Event}", resolvedEvent);
            }

            if (type == null)
            {
                CountOfUnhandledEvents++;
                return;
            }
          
            CountOfHandledEvents++;
            
            var unSerializedEvent = resolvedEvent.ConvertToUnSerializedEvent(type);

            await ProcessEventAsync(unSerializedEvent, resolvedEvent.OriginalEventNumber, resolvedEvent.OriginalStreamId)
                .ConfigureAwait(false);
            
            // If this event is beyond the known last event, the known last event is raised to
            // match. For example, with 50 available and event 60 arriving, both become 60, and the
            // check below goes live because 60 <= 60.
            if (_numberOfEventsAvailable < resolvedEvent.OriginalEventNumber)
            {
                await ChangeNumberOfEventsProcessedAsync(resolvedEvent.OriginalEventNumber, resolvedEvent.OriginalEventNumber).ConfigureAwait(false);
            }
            else
            {
                await ChangeNumberOfEventsProcessedAsync(resolvedEvent.OriginalEventNumber).ConfigureAwait(false);
            }
               
            // For example, with 100 available and event 40 processed, this stays false and the
            // subscription keeps catching up.
            if (!IsLive && _numberOfEventsAvailable <= _numberOfEventsProcessed)
            {

                await SetLiveAsync(changeStateAsync).ConfigureAwait(false);
            }
        }
        
        protected void ClearRegistry()
        {
            _subscriptionRegistrations?.Clear();
        }

        /// <summary>
        /// Replaces the known last event number and publishes it together with the subscription
        /// name.
        /// </summary>
        protected Task ChangeNumberOfEventsAvailableAsync(long numberOfEventsAvailable)
        {
            _numberOfEventsAvailable = numberOfEventsAvailable;
            return _mediator.Publish(new EventsAvailableChanged(SubscriptionName, _numberOfEventsAvailable));
        }

        /// <summary>
        /// A numberOfEventsAvailable of 0 means "keep the current value", so this parameter can
        /// never set availability to exactly 0.
        /// </summary>
        protected Task ChangeNumberOfEventsProcessedAsync(long numberOfEventsProcessed, long numberOfEventsAvailable = 0)
        {
            _numberOfEventsProcessed = numberOfEventsProcessed;

            if (numberOfEventsAvailable != 0)
            {
                _numberOfEventsAvailable = numberOfEventsAvailable;
            }

            return _mediator.Publish(new EventsProcessedChanged(SubscriptionName, _numberOfEventsProcessed, _numberOfEventsAvailable));
        }
    }
}
