/*
 * Runs a catch-up subscription on a read model's projection stream and feeds each event into the
 * base class pipeline. StartAsync records the settings and state callback, optionally synchronizes
 * the projection, and works out the start position from a save point. If there is nothing left to
 * read, it goes live at once; otherwise it publishes the number of events available and subscribes
 * from that position. EventAppearedAsync skips the event at the last processed number and
 * remembers each success. Dropped restarts from LastSavePoint after a back-off for recoverable
 * reasons, unless Stop has set the disconnect flag.
 */
using EventStore.ClientAPI;
using EventStore.ClientAPI.SystemData;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using Microsoft.Extensions.Logging;
using Polly.Registry;
using SollaRix.Server.Contract.Extensions;
using MediatR;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace SollaRix.Server.Readmodel.Subscriptions.AggregateSubscriptions
{
    public class CatchupSubscriptionHandler : AggregateSubscriptionBase, ICatchupSubscriptionHandler
    {
        private readonly IEventStoreConnection _connection;
        private readonly ILogger<CatchupSubscriptionHandler> _logger;
        private readonly IEventstoreProjectionSynchronizer _projectionsManager;
        private readonly UserCredentials _userCredentials;
        
        
        /// <summary>
        /// Captured in the public StartAsync and reused by the private StartAsync,
        /// EventAppearedAsync and Dropped, so the public overload must run first.
        /// </summary>
        private Func<ReadModelStateEnum, Task> _changeStateAsync;
        private readonly CancellationTokenSource _tokenSource = new CancellationTokenSource();
        /// <summary>
        /// Holds an event number, not an id: -1 when starting from the stream beginning, otherwise
        /// the last event handled.
        /// </summary>
        private long _lastProcessedId;
        private ProjectionSettings _settings;
        private EventStoreStreamCatchUpSubscription _subscription;
        private bool _shouldDisconnect;
        

        /// <summary>
        /// Set at construction, so the startup time logged when the subscription goes live includes
        /// any delay before StartAsync.
        /// </summary>
        private readonly DateTimeOffset _startTime = DateTimeOffset.Now;

        public CatchupSubscriptionHandler(
            ILogger<CatchupSubscriptionHandler> logger,
            IEventStoreConnection connection,
            IDictionary<string, Type> typeResolver,
            IPolicyRegistry<CommandPolicyEnum> policyRegistry,
            IEventstoreProjectionSynchronizer projectionsManager, 
            UserCredentials userCredentials,
            IMediator mediator) : base(typeResolver, logger, policyRegistry, true, mediator)
        {
            _logger = logger;
            _connection = connection;
            _projectionsManager = projectionsManager;
            _userCredentials = userCredentials;
        }

        /// <summary>
        /// Stop sets the disconnect flag, so a drop triggered here does not schedule a restart; the
        /// handlers are then cleared.
        /// </summary>
        public void Dispose()
        {
            _tokenSource.Cancel();
            Stop();
            ClearRegistry();
        }

        /// <summary>
        /// Without settings, nothing is started and no state change is reported.
        /// </summary>
        public async Task StartAsync(PositionSavePoint savePoint, ProjectionSettings settings, Func<ReadModelStateEnum, Task> changeStateAsync)
        {
            _settings = settings;
            _shouldDisconnect = false;
            
            if (_settings == null)
            {
                _logger.LogError("Can not Start a Subscription without configured Settings.");
                return;
            }

            _changeStateAsync = changeStateAsync;
            SubscriptionName = settings.ReadModelName; 
            
            await changeStateAsync(ReadModelStateEnum.Starting).ConfigureAwait(false);
            await StartAsync(savePoint).ConfigureAwait(false);
        }

        public void Stop()
        {
            _logger.LogInformation("Stopping Subscription {SubscriptionName}", SubscriptionName);
            // Set before stopping, so Dropped sees it both for the drop this causes and after any
            // back-off already in progress.
            _shouldDisconnect = true;
            _subscription?.Stop();
        }

        public void RegisterPositionUpdater(Func<long, Guid, Task> updater)
        {
            PositionUpdater = updater;
        }

        /// <summary>
        /// Also serves as the restart path from Dropped, which is why any existing subscription is
        /// stopped first.
        /// </summary>
        private async Task StartAsync(PositionSavePoint savePoint)
        {
            _subscription?.Stop();

            if (_settings.GenerateProjection)
            {
                await _projectionsManager.SynchronizeProjectionAsync(_settings, _userCredentials).ConfigureAwait(false);
            }

            long? startPosition = null;

            // A null or negative position means no save point, so startPosition stays null and the
            // subscription reads from the stream start.
            if (savePoint.Position is >= 0)
            {
                startPosition = savePoint.Position;
                _lastProcessedId = savePoint.Position.Value;
            }
            else
            {
                _lastProcessedId = -1;
            }

            LastSavePoint.Position = startPosition;

            var eventNumber = await _connection.GetLastEventNumberAsync(_settings.ProjectionName).ConfigureAwait(false);

            // A save point that lags the stream's last event number is logged as a warning, since
            // events are still to be replayed.
            if (eventNumber != _lastProcessedId && startPosition.HasValue)
            {
                _logger.LogWarning("EventsAvailable on Subscription {Name} : {EventsAvailable}, Current Position :{Position}",
                    SubscriptionName, eventNumber, startPosition);
            }

            _logger.LogTrace("EventsAvailable on Subscription {Name} : {EventsAvailable}, Current Position :{Position}",
                SubscriptionName, eventNumber, startPosition);

            // When the stream's last event equals the saved position, or is reported as 0, the
            // subscription goes live right away; otherwise the gap is published for the progress
            // display.
            if (eventNumber == _lastProcessedId || eventNumber == 0)
            {
                await SetLiveAsync(_changeStateAsync)
                    .ConfigureAwait(false);
            }
            else
            {
                await ChangeNumberOfEventsAvailableAsync(eventNumber).ConfigureAwait(false);
            }

            _subscription = _connection.SubscribeToStreamFrom(
               _settings.ProjectionName,
                startPosition,
            
               new CatchUpSubscriptionSettings(20000, 1000, false, true, _settings.ProjectionName),
                EventAppearedAsync,
                EventStoreLiveProcessingStarted,
                Dropped);
        }

        private async Task EventAppearedAsync(EventStoreCatchUpSubscription eventStoreCatchUpSubscription,
            ResolvedEvent resolvedEvent)
        {
            try
            {
                // An event at the remembered number has already been applied, so it is skipped
                // rather than handled twice.
                if (_lastProcessedId == resolvedEvent.OriginalEventNumber)
                {
                    _logger.LogWarning("Event already processed. Projection: {Projection} EventNumber: {EventNumber} ", _settings.ProjectionName, resolvedEvent.OriginalEventNumber);
                    return;
                }
                
                await ProcessAsync(resolvedEvent, _changeStateAsync).ConfigureAwait(false);
                // Updated only after processing succeeds, so a failed event is not marked as
                // processed.
                _lastProcessedId = resolvedEvent.OriginalEventNumber;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "{Projection}: Exception in processing Catchup-Subscription. Type: {Type}, Stream: {Stream}, EventNumber: {EventNumber}",
                        _settings.ProjectionName, resolvedEvent.Event.EventType, resolvedEvent.OriginalStreamId, resolvedEvent.OriginalEventNumber);                
                // Rethrowing lets the client drop the subscription with EventHandlerException,
                // which Dropped handles by restarting from LastSavePoint.
                throw;
            }
        }
        
        /// <summary>
        /// Errors are caught and logged here, because the async void signature gives the client no
        /// task to observe.
        /// </summary>
        private async void Dropped(EventStoreCatchUpSubscription eventStoreCatchUpSubscription, SubscriptionDropReason subscriptionDropReason, Exception exception)
        {
            try
            {
                eventStoreCatchUpSubscription.Stop();

                switch (subscriptionDropReason)
                {
                    case SubscriptionDropReason.UserInitiated:
                        // eventStoreCatchUpSubscription.Stop is Manual Initiated from the User here
                        await _changeStateAsync(ReadModelStateEnum.Stopped).ConfigureAwait(false);
                        break;
                    case SubscriptionDropReason.SubscribingError:
                    case SubscriptionDropReason.ServerError:
                    case SubscriptionDropReason.ConnectionClosed:
                    case SubscriptionDropReason.CatchUpError:
                    case SubscriptionDropReason.ProcessingQueueOverflow:
                    case SubscriptionDropReason.EventHandlerException:
                    case SubscriptionDropReason.Unknown:
                        _logger.LogWarning(exception,
                            "Subscription for {Name} dropped due to {Reason}. Trying to Restart. Current Position: {Position}", SubscriptionName, subscriptionDropReason, LastSavePoint.Position);
                        //Back Off to give time for writeback
                        await Task.Delay(TimeSpan.FromSeconds(10)).ConfigureAwait(false);
                        if (_shouldDisconnect) break;
                        StartAsync(LastSavePoint).DoNotWait(_logger);

                        break;
                    // Any drop reason not listed above marks the read model Dead, and no restart
                    // is attempted.
                    default:
                        await _changeStateAsync(ReadModelStateEnum.Dead).ConfigureAwait(false);
                        _logger.LogError(exception,
                            "Subscription for {Name} DEAD due to {Reason}",
                            SubscriptionName, subscriptionDropReason);
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Unhandled Error restarting connection");
            }
        }

        /// <summary>
        /// Only logs; IsLive is driven separately by the processed and available comparison in the
        /// base class.
        /// </summary>
        private void EventStoreLiveProcessingStarted(EventStoreCatchUpSubscription eventStoreCatchUpSubscription)
        {
            _logger.LogTrace(
                "Subscription {SubscriptionName} is now live! Handled Events: {CountOfHandledEvents}, Unhandled Events {CountOfUnhandledEvents} in {@StartupTime} ms",
                SubscriptionName, CountOfHandledEvents, CountOfUnhandledEvents, DateTimeOffset.Now.Subtract(_startTime).TotalMilliseconds);
        }
    }
}
