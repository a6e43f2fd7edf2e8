/*
 * Takes snapshots of aggregates of type T as their events arrive through a subscription callback.
 * On the first event for an aggregate id, HandleAsync builds settings from the aggregate and its
 * last stored version and keeps them per id. Each event then raises that aggregate's count, and
 * when the settings ask for it, the aggregate is rebuilt at the event's version and handed to the
 * repository as a snapshot. One flag shared by every aggregate can stop the whole handler.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Entities;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Eventstore.Persistance.Commands {
    public class AggregateSnapshot<T> : VolatileReadModelBuilderBase where T : AggregateBase {
        private readonly IAggregateRepository _repository;
        private readonly ILogger<AggregateSnapshot<T>> _logger;
        private static string TypeName => typeof(T).Name;
        /// <summary>
        /// Entries are added on the first event for an id and are not removed here.
        /// </summary>
        private readonly Dictionary<Guid, AggregateSnapshotSettings> _settings = new();
        /// <summary>
        /// One flag for all aggregates of T, overwritten by each InitializeAsync with that
        /// aggregate's setting.
        /// </summary>
        private bool _snapshotsAllowed = true;


        public AggregateSnapshot(IVolatileSubscriptionHandler subscription, IAggregateRepository repository, ILogger<AggregateSnapshot<T>> logger, IMediator mediator) : base(logger, subscription, mediator) {
            _repository = repository;
            _logger = logger;
            _logger.LogInformation("{AggregateType} -> Creating AggregateSnapshot-Handler", TypeName);
            Settings = new ProjectionSettings(typeof(T), GetType());
            // Events the subscription leaves unprocessed are routed into HandleAsync.
            subscription.NotProcessedCallback = HandleAsync;
        }

        private async Task HandleAsync(IAggregateEvent @event) {
            if (!_settings.TryGetValue(@event.AggregateId, out var settings)) {
                settings = await InitializeAsync(@event.AggregateId, @event.VersionNumber)
                    .ConfigureAwait(false);
                _settings.Add(settings.AggregateId, settings);
            }

            // This is checked after initialization, so the first event of an aggregate that
            // disallows snapshots stops the service before that event is counted.
            if (!_snapshotsAllowed) {
                _logger.LogTrace("{AggregateType} -> No Snapshots allowed. Stopping Snapshot-Service", TypeName);
                await StopAsync(CancellationToken.None)
                    .ConfigureAwait(false);
                return;
            }
            
            
            _logger.LogTrace("{AggregateType} -> Received new Event : {@Event}", TypeName, @event);
            // Counting happens before TakeSnapshot is read, so the current event is included in
            // the decision.
            settings.NumberOfEventsCreated++;

            if (settings.TakeSnapshot) {
                _logger.LogDebug("{AggregateType} -> Taking Snapshot of VersionNumber : {VersionNumber}", TypeName, @event.VersionNumber);
                var aggregate = await GetAggregateAsync(@event.AggregateId, @event.VersionNumber)
                    .ConfigureAwait(false);
                // The aggregate's own version number is recorded on its snapshot before it is
                // persisted.
                aggregate.Snapshot.RestartWithVersionNumber = aggregate.VersionNumber;
                await _repository.TakeSnapshotAsync(aggregate)
                    .ConfigureAwait(false);
            }
        }

        public async Task<AggregateSnapshotSettings> InitializeAsync(Guid aggregateId, long versionNumber) {
            var aggregate = await GetAggregateAsync(aggregateId, versionNumber)
                .ConfigureAwait(false);
            _snapshotsAllowed = aggregate.Snapshot.AllowSnapshots;
            
            var settings = new AggregateSnapshotSettings(aggregateId) {
                NumberOfEventsCreated = await _repository.LastVersionNumberAsync<T>(aggregateId)
                    .ConfigureAwait(false),                
                NumberOfEventsBeforeSnapshot = aggregate.Snapshot.NumberOfEventsBeforeSnapshot,
            };
            return settings;
        }

        public async Task<T> GetAggregateAsync(Guid aggregateId, long versionNumber) {
            var events = await _repository.GetEventsAsync<T>(aggregateId, versionNumber)
                .ConfigureAwait(false);
            // T needs a public constructor taking the event list and this logger. Otherwise
            // Activator.CreateInstance throws.
            return (T) Activator.CreateInstance(typeof(T), new object[]{events, _logger});
                
        }
    }
}
