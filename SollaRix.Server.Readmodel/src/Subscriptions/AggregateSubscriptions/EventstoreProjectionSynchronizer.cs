/*
 * Keeps a continuous projection on the event store server in line with the given settings. It
 * lists the existing continuous projections and matches one by effective name, then either creates
 * the projection or replaces its query. In both cases it then enables the projection, and every
 * manager call carries the supplied credentials.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using EventStore.ClientAPI;
using EventStore.ClientAPI.Projections;
using EventStore.ClientAPI.SystemData;
using MediatR;
using Microsoft.Extensions.Logging;
using Polly.Registry;

namespace SollaRix.Server.Readmodel.Subscriptions.AggregateSubscriptions
{
    public class EventstoreProjectionSynchronizer : IEventstoreProjectionSynchronizer
    {
        private readonly ILogger<EventstoreProjectionSynchronizer> _logger;
        private readonly ProjectionsManager _manager;

        public EventstoreProjectionSynchronizer(ILogger<EventstoreProjectionSynchronizer> logger, ProjectionsManager manager)
        {
            _logger = logger;
            _manager = manager;
        }

        public async Task SynchronizeProjectionAsync(ProjectionSettings settings, UserCredentials userCredentials)
        {
            // The name match uses ordinary string equality on EffectiveName. If several
            // projections match, the first one wins, and if none match the result is null.
            var existingProjection = (await _manager.ListContinuousAsync(userCredentials)
                                         .ConfigureAwait(false))
                                     .FirstOrDefault(item => item.EffectiveName == settings.ProjectionName);
            

            
            var query = settings.GetQuery();

            // A missing projection is created and enabled, and the early return keeps the update
            // path below from running for it.
            if (existingProjection == null)
            {
                _logger.LogInformation("Creating Projection for {ProjectionName} using {Query}", settings.ProjectionName, query);
                await _manager.CreateContinuousAsync(settings.ProjectionName, query, userCredentials).ConfigureAwait(false);
                await _manager.EnableAsync(settings.ProjectionName, userCredentials).ConfigureAwait(false);
                return;
            }
            
            _logger.LogDebug("Updating Projection for {ProjectionName} using {Query}", settings.ProjectionName,  query);
            // An existing projection always receives the current query, even when it has not
            // changed. It is then enabled too, so both paths end in the same state.
            await _manager.UpdateQueryAsync(settings.ProjectionName, query, userCredentials).ConfigureAwait(false);
            await _manager.EnableAsync(settings.ProjectionName, userCredentials).ConfigureAwait(false);
        }
    }
}
