/*
 * Keeps a live subscription on a projection's stream and passes each event to the base class for
 * processing. Starting stores the settings and the state callback, optionally synchronizes the
 * projection, and reports the last event number when it is not zero. It then marks the read model
 * live and subscribes. The event handler and the drop handler share the stored settings and
 * callback. A drop reports termination, restarts the subscription in the background, or marks the
 * read model dead. Stop closes the subscription and clears the base registry.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using EventStore.ClientAPI;
using EventStore.ClientAPI.SystemData;
using MediatR;
using Microsoft.Extensions.Logging;
using Polly.Registry;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace SollaRix.Server.Readmodel.Subscriptions.AggregateSubscriptions
{
    public class VolatileSubscriptionHandler : AggregateSubscriptionBase, IVolatileSubscriptionHandler
    {
        private readonly IEventStoreConnection _connection;
        private readonly ILogger _logger;
        private readonly IEventstoreProjectionSynchronizer _projectionsManager;
        private readonly UserCredentials _userCredentials;
        /// <summary>
        /// Set by the public StartAsync and reused by the private one, so a background restart
        /// subscribes to the same stream again.
        /// </summary>
        private ProjectionSettings _settings;
        private EventStoreSubscription _subscription;
        /// <summary>
        /// Receives state changes from the base processing, from drops and from failed restarts.
        /// </summary>
        private Func<ReadModelStateEnum, Task> _changeStateAsync;

        public VolatileSubscriptionHandler(
            ILogger<VolatileSubscriptionHandler> logger,
            IEventStoreConnection connection,
            IDictionary<string, Type> typeResolver,
            IPolicyRegistry<CommandPolicyEnum> policyRegistry,
            IEventstoreProjectionSynchronizer projectionsManager,
            UserCredentials userCredentials,
            IMediator mediator) : base(typeResolver, logger, policyRegistry, false, mediator)
        {
            _logger = logger;
            _connection = connection;
            _projectionsManager = projectionsManager;
            _userCredentials = userCredentials;
        }

        /// <summary>
        /// The second argument resolves link events to the events they point to, and null means the
        /// connection's default credentials. Each call replaces _subscription, which is the one
        /// Stop closes.
        /// </summary>
        private async Task StartAsync() =>
            _subscription = await _connection.SubscribeToStreamAsync(_settings.ProjectionName,
                true,
                async (subscription, resolvedEvent) => { await EventAppearedAsync(subscription, resolvedEvent).ConfigureAwait(false); },
                Dropped,
                null).ConfigureAwait(false);

        public async Task StartAsync(ProjectionSettings settings, Func<ReadModelStateEnum, Task> changeStateAsync)
        {
            _changeStateAsync = changeStateAsync;
            _settings = settings;

            // The callback is stored before this check, so it is still kept when the settings are
            // missing and the start stops after logging.
            if (_settings == null)
            {
                _logger.LogError("Can not Start a Subscription without configured Settings.");
                return;
            }

            SubscriptionName = settings.ReadModelName;

            if (_settings.GenerateProjection)
            {
                await _projectionsManager.SynchronizeProjectionAsync(_settings, _userCredentials).ConfigureAwait(false);
            }

            // The value is handed to the base class only when it is not zero. A zero value goes
            // straight on to the live state.
            var numberOfEvents = await _connection.GetLastEventNumberAsync(_settings.ProjectionName).ConfigureAwait(false);
            if (numberOfEvents != 0)
            {
                await ChangeNumberOfEventsAvailableAsync(numberOfEvents).ConfigureAwait(false);;
            }

            // Live state is set before the subscription opens, so every event delivered by it
            // arrives after this call.
            await SetLiveAsync(_changeStateAsync).ConfigureAwait(false);
            await StartAsync().ConfigureAwait(false);
        }

        public void Stop()
        {
            // The null-conditional close lets Stop run before any start or after a failed
            // subscribe. The registry is cleared in either case.
            _subscription?.Close();
            ClearRegistry();
        }

        public void Dispose() => Stop();

        private async Task EventAppearedAsync(EventStoreSubscription subscription, ResolvedEvent resolvedEvent)
        {
            // Processing failures are logged with the stream, event type and number and then
            // swallowed. The exception therefore never reaches the client's event callback.
            try
            {
                await ProcessAsync(resolvedEvent, _changeStateAsync).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "{Projection}: Exception in processing Volatile-Subscription. Type: {Type}, EventNumber: {EventNumber}",
                    _settings.ProjectionName, resolvedEvent.Event.EventType, resolvedEvent.Event.EventNumber);
            }
        }


        /// <summary>
        /// The method is async void because the client's drop callback returns nothing. The outer
        /// catch keeps exceptions from escaping it, which would otherwise be rethrown outside any
        /// caller.
        /// </summary>
        private async void Dropped(EventStoreSubscription eventStoreSubscription, SubscriptionDropReason subscriptionDropReason, Exception exception)
        {
            try
            {
                eventStoreSubscription.Close();
                switch (subscriptionDropReason)
                {
                    // A user-initiated drop only reports termination and starts no new
                    // subscription.
                    case SubscriptionDropReason.UserInitiated:
                        await _changeStateAsync(ReadModelStateEnum.TerminationSignalReceived).ConfigureAwait(false);
                        break;
                    case SubscriptionDropReason.SubscribingError:
                    case SubscriptionDropReason.ServerError:
                    case SubscriptionDropReason.ProcessingQueueOverflow:
                    case SubscriptionDropReason.CatchUpError:
                    case SubscriptionDropReason.EventHandlerException:
                    case SubscriptionDropReason.ConnectionClosed:
                        _logger.LogWarning(exception, "Subscription dropped due to {Reason}. Trying to Restart", subscriptionDropReason);
                        // The restart runs outside the drop callback and reuses the stored
                        // settings; it skips projection synchronization and the event count step,
                        // and a failed restart marks the read model dead.
                        _ = Task.Run(async () =>
                        {
                            try
                            {
                                await StartAsync().ConfigureAwait(false);
                            }
                            catch (Exception e)
                            {
                                _logger.LogError(e, "Subscription DEAD: restart after {Reason} failed.", subscriptionDropReason);
                                await _changeStateAsync(ReadModelStateEnum.Dead).ConfigureAwait(false);
                            }
                        });
                        break;
                    // Any reason not listed above marks the read model dead with no restart, and
                    // the exception that came with the drop is logged.
                    default:
                        await _changeStateAsync(ReadModelStateEnum.Dead).ConfigureAwait(false);
                        _logger.LogError(exception, "Subscription DEAD due to {Reason}.", subscriptionDropReason);
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Unhandled Error restarting connection");
            }
        }
    }
}
