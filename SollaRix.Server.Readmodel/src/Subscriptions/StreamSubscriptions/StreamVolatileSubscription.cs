/*
 * Pushes events appended to an EventStore stream after subscribing onto an Rx subject that feeds
 * one observer. Each raw event is converted to a stream event through a type lookup table.
 * StartAsync wires up the observer, reads the stream's last event number to seed the progress
 * counters, and opens a volatile subscription. EventAppearedAsync then converts events and
 * advances the counters. SubscriptionDropped chooses, per drop reason, whether to ignore the drop,
 * restart, or forward the error. Stop and Dispose set ShouldDisconnect before closing, so a later
 * UserInitiated drop counts as expected.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EventStore.ClientAPI;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using System.Linq;
using System.Reactive.Subjects;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;

namespace SollaRix.Server.Readmodel.Subscriptions.StreamSubscriptions;

    public class StreamVolatileSubscription : IStreamVolatileSubscriptionHandler
    {
        private readonly IEventStoreConnection _connection;

        private readonly ILogger<StreamVolatileSubscription> _logger;
        /// <summary>
        /// Maps the EventStore event type string to the CLR type used for conversion; events whose
        /// type is not a key are skipped.
        /// </summary>
        private readonly IDictionary<string, Type> _typeResolver;
        /// <summary>
        /// Link from _eventSubject to the observer; disposing it detaches the observer without
        /// completing it.
        /// </summary>
        private IDisposable _eventDisposeable;
        private Subject<IStreamEvent> _eventSubject;
        private Guid _measurementId;
        private string _name;
        private IObserver<IStreamEvent> _observer;
        private EventStoreSubscription _subscription;


        public StreamVolatileSubscription(ILogger<StreamVolatileSubscription> logger, IEventStoreConnection connection,
            IDictionary<string, Type> typeResolver)
        {
            _logger = logger;
            _connection = connection;
            _typeResolver = typeResolver;
        }

        public long NumberOfEventsAvailable { get; private set; }

        public long NumberOfEventsProcessed { get; private set; }

        public bool IsLive { get; } = true;

        private bool ShouldDisconnect { get; set; }

        
        public void Dispose()
        {
            ShouldDisconnect = true;
            _subscription?.Close();
            _eventDisposeable?.Dispose();
            _eventSubject?.Dispose();
        }

        public async Task StartAsync(IObserver<IStreamEvent> observer, Guid measurementId, string name)
        {
            _name = name;
            _measurementId = measurementId;
            _eventSubject = new Subject<IStreamEvent>();

            _observer = observer;
            // ReSharper disable once MethodSupportsCancellation
            _eventDisposeable = _eventSubject.CatchLogAndIgnore(_logger, "Error handling stream event")
                .Subscribe(observer);

            if (_subscription != null)
                try
                {
                    _subscription.Dispose();
                }
                catch (Exception e)
                {
                    _logger.LogWarning(e, "Unable to stop Subscription {SubscriptionName}", name);
                }

            // request the last event number from ES to determine the NumberOfEventsAvailable.
            var lastEventNumber = await _connection
                .GetLastEventNumberAsync(SteamName)
                .ConfigureAwait(false);

            // Both counters start at the stream's last event number, so the subscription reports
            // itself fully caught up until new events arrive; for example, a last number of 41
            // gives 41 of 41.
            NumberOfEventsAvailable = lastEventNumber;
            NumberOfEventsProcessed = NumberOfEventsAvailable;

            // The true argument resolves link events, which make up the $ce- category stream, so
            // handlers receive the linked events.
            _subscription = await _connection.SubscribeToStreamAsync(
                SteamName,
                true,
                EventAppearedAsync,
                SubscriptionDropped
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// An empty measurement id selects the $ce-stream category stream. Otherwise the id is
        /// formatted without dashes, giving stream- followed by 32 hex digits.
        /// </summary>
        private string SteamName => _measurementId == Guid.Empty ? "$ce-stream" : $"stream-{_measurementId:N}";

        /// <summary>
        /// Assumes StartAsync has run, since _subscription and _eventSubject are used without null
        /// checks.
        /// </summary>
        public void Stop()
        {
            ShouldDisconnect = true;

            _subscription.Close();
            // Completes the subject; a restart detaches observers first, so they do not get
            // OnCompleted.
            _eventSubject.OnCompleted();
        }

        private void Restart()
        {
            // The link is disposed before Stop, so the OnCompleted from Stop does not reach the
            // observer. StartAsync then blocks this callback thread until the new subscription is
            // open.
            _eventDisposeable?.Dispose();
            Stop();
            StartAsync(_observer, _measurementId, _name).GetAwaiter().GetResult();
        }

        private void SubscriptionDropped(EventStoreSubscription subscription,
            SubscriptionDropReason subscriptionDropReason, Exception exception)
        {
            subscription.Close();

            switch (subscriptionDropReason)
            {
                case SubscriptionDropReason.UserInitiated:
                    // A user-initiated drop is expected only after Stop or Dispose; otherwise it
                    // is treated as a failure and ends the subject with the exception.
                    if (ShouldDisconnect)
                    {
                        LogRecoverable(subscription, subscriptionDropReason);
                        break;
                    }

                    LogError(subscription, subscriptionDropReason);
                    _eventSubject?.OnError(exception);
                    break;
                // Catch-up and handler failures are treated as transient and reconnect with the
                // same observer.
                case SubscriptionDropReason.CatchUpError:
                    LogRecoverable(subscription, subscriptionDropReason);
                    Restart();
                    break;
                case SubscriptionDropReason.EventHandlerException:
                    LogRecoverable(subscription, subscriptionDropReason);
                    Restart();
                    break;
                default:

                    //Dropped due to unrecoverable error.
                    LogError(subscription, subscriptionDropReason);
                    _eventSubject?.OnError(exception);
                    break;
            }
        }

        private void LogError(EventStoreSubscription eventStoreCatchUpSubscription,
            SubscriptionDropReason subscriptionDropReason)
        {
            _logger.LogError(
                "MeasurementVolatileSubscription disconnected:  : \"{Hostname}\", Reason : \"{Reason}\", Name : \"{Name}\"",
                _connection.ConnectionName, subscriptionDropReason, eventStoreCatchUpSubscription.StreamId);
        }

        private void LogRecoverable(EventStoreSubscription eventStoreCatchUpSubscription,
            SubscriptionDropReason subscriptionDropReason)
        {
            _logger.LogInformation(
                "MeasurementVolatileSubscription dropped.: \"{Hostname}\", Reason : \"{Reason}\", Name : \"{Name}\"",
                _connection.ConnectionName, subscriptionDropReason, eventStoreCatchUpSubscription.StreamId);
        }

        private Task EventAppearedAsync(EventStoreSubscription subscription, ResolvedEvent resolvedEvent)
        {
            Type type = null;
            try
            {
                // A null Event leaves type null; an unknown type name throws from the indexer and
                // is logged here.
                if (resolvedEvent.Event != null) type = _typeResolver[resolvedEvent.Event.EventType];
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Event-Type {@Event} could not be assigned to any known Type",
                    resolvedEvent.Event?.EventType);
            }

            if (type == default)
            {
                _logger.LogWarning("Ignoring Event of Type {ResolvedEvent}. No Type to convert to.", resolvedEvent.Event?.EventType);
                return Task.CompletedTask;
            }
            
            _eventSubject.OnNext(resolvedEvent.ConvertToStreamBase(type));

            // OriginalEventNumber is the position in the subscribed stream, so for $ce-stream it
            // is the link's number, matching GetLastEventNumberAsync; for example, event 42 after
            // a start at 41 makes both counters 42.
            NumberOfEventsProcessed = resolvedEvent.OriginalEventNumber;

            if (NumberOfEventsAvailable < NumberOfEventsProcessed) NumberOfEventsAvailable = NumberOfEventsProcessed;

            return Task.CompletedTask;
        }
    }
