/*
 * Projects device and channel events into one connections row per device, keyed by the device's
 * aggregate id. The row's Channels dictionary maps each channel id to an entry holding the
 * channel's serial number and its assigned cell id. Device creation and deletion add and remove
 * the whole row; channel creation, availability and unavailability add or remove dictionary
 * entries; cell insertion and removal set CellId on an existing entry. A catch-all handler,
 * assigned as the subscription's NotProcessedCallback, copies the version number of device events
 * onto the row. Handlers that use Single need the device row to exist already.
 */
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.DeviceConnections;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.DeviceResponses;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events;
using ChannelCreated = SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events.ChannelCreated;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Queries.DeviceConnections
{
    public class DeviceConnectionsReadModelBuilder : CatchupReadModelBuilderBase
    {
        private readonly IReadModelReader<Contract.Contexts.DeviceContext.Queries.DeviceConnections.DeviceConnections> _reader;
        private readonly IReadModelWriter<Contract.Contexts.DeviceContext.Queries.DeviceConnections.DeviceConnections> _writer;

        public DeviceConnectionsReadModelBuilder(
            ILogger<DeviceConnectionsReadModelBuilder> logger,
            IReadModelWriter<Contract.Contexts.DeviceContext.Queries.DeviceConnections.DeviceConnections> writer,
            IReadModelReader<Contract.Contexts.DeviceContext.Queries.DeviceConnections.DeviceConnections> reader,
            ICatchupSubscriptionHandler subscription,
            IAggregatePositionRepository<DeviceConnectionsReadModelBuilder> position,
            IMediator mediator)
             : base(subscription, logger, mediator)
        {
            _writer = writer;
            _reader = reader;

            Register(position, new ProjectionSettings(new List<Type>
            {
                typeof(DeviceAggregate),
                typeof(ChannelAggregate)
            }, typeof(DeviceConnectionsReadModelBuilder)));

            subscription.RegisterEventHandler<DeviceCreated>(HandleAsync);
            subscription.RegisterEventHandler<DeviceDeleted>(HandleAsync);
            subscription.RegisterEventHandler<ChannelCreated>(HandleAsync);
            subscription.RegisterEventHandler<DeviceChannelUnavailable>(HandleAsync);
            subscription.RegisterEventHandler<DeviceChannelAvailable>(HandleAsync);
            subscription.RegisterEventHandler<CellInserted>(HandleAsync);
            subscription.RegisterEventHandler<CellRemoved>(HandleAsync);
            subscription.NotProcessedCallback = HandleAsync;
        }

        private async Task HandleAsync(IAggregateEvent @event)
        {
            // The aggregate type is matched by its simple name as a string, so events from
            // ChannelAggregate fall through without a write, and a device with no row yet is
            // skipped.
            if (@event.Identification.TypeName == nameof(DeviceAggregate))
            {
                var response = _reader.Get()
                    .SingleOrDefault(x => x.ResponseId == @event.AggregateId);

                if (response != null)
                {
                    response.VersionNumber = @event.VersionNumber;

                    await _writer.UpsertAsync(response).ConfigureAwait(false);
                }                
            }
        }



        /// <summary>
        /// Single requires exactly one row for the device and throws otherwise, unlike the
        /// SingleOrDefault lookups in the unavailability and cell-removal handlers.
        /// </summary>
        private Task HandleAsync(DeviceDeleted @event)
        {
            var response = _reader.Get()
                .Single(x => x.ResponseId == @event.AggregateId);

            return _writer.DeleteAsync(response);
        }

        private Task HandleAsync(DeviceCreated @event)
        {
            // The new row carries only the device id and version; channel entries are added later
            // by ChannelCreated or DeviceChannelAvailable.
            var response = new Contract.Contexts.DeviceContext.Queries.DeviceConnections.DeviceConnections(
                @event.AggregateId,
                @event.VersionNumber);

            return _writer.UpsertAsync(response);
        }

        private async Task HandleAsync(DeviceChannelUnavailable @event)
        {
            var result = _reader.Get()
                .SingleOrDefault(x => x.ResponseId == @event.AggregateId);

            if (result != null)
            {
                // Dictionary.Remove returns false for an absent channel id, and the row is still
                // upserted in that case, unchanged.
                result.Channels.Remove(@event.ChannelId);

                await _writer.UpsertAsync(result).ConfigureAwait(false);
            }
        }

        private Task HandleAsync(ChannelCreated @event)
        {
            var response = _reader.Get()
                 .Single(x => x.ResponseId == @event.AggregateId);

            // An existing entry is left untouched and nothing is written, so a repeated create
            // keeps the entry's CellId; for example, a channel already assigned to cell C stays on
            // C.
            if (response.Channels.ContainsKey(@event.ChannelId))
            {
                return Task.CompletedTask;
            }

            response.Channels.Add(
                @event.ChannelId,
                new DeviceConnectionChannel(@event.SerialNumber));

            return _writer.UpsertAsync(response);
        }

        private Task HandleAsync(DeviceChannelAvailable @event)
        {
            var response = _reader.Get()
                .Single(x => x.ResponseId == @event.AggregateId);

            // Same guard as ChannelCreated: only a channel with no entry, such as one removed by
            // DeviceChannelUnavailable, is re-added, and it is rebuilt from the serial number
            // alone, so any cell id it had before removal is not carried over.
            if (response.Channels.ContainsKey(@event.ChannelId))
            {
                return Task.CompletedTask;
            }

            response.Channels.Add(
                @event.ChannelId,
                new DeviceConnectionChannel(@event.SerialNumber));

            return _writer.UpsertAsync(response);
        }

        private Task HandleAsync(CellInserted @event)
        {
            // Here the event's AggregateId is the channel id and DeviceId names the row; Single
            // throws if the device row is missing, and the dictionary indexer throws
            // KeyNotFoundException if the channel has no entry.
            var response = _reader.Get()
                .Single(x => x.ResponseId == @event.DeviceId);

            response.Channels[@event.AggregateId].CellId = @event.CellId;

            return _writer.UpsertAsync(response);
        }

        private async Task HandleAsync(CellRemoved @event)
        {
            // Unlike CellInserted, a missing device row is skipped, but the channel entry must
            // still exist for the indexer to succeed.
            var response = _reader.Get()
                .SingleOrDefault(x => x.ResponseId == @event.DeviceId);

            if (response != null)
            {
                response.Channels[@event.AggregateId].CellId = Guid.Empty;

                await _writer.UpsertAsync(response).ConfigureAwait(false);
            }
        }
    }
}
