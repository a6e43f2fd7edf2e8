/*
 * Maintains a per-channel connection read model by projecting device and device-settings events:
 * each created channel gets a row holding its device id, serial number and the device's current
 * connection setting. The constructor hands the position repository and the two source aggregate
 * types to the base class, then wires one handler per event type. Creation copies the connection
 * setting from the DeviceInternal read model, and later setting changes rewrite it on all rows of
 * that device. Channel unavailability or device deletion removes rows, so the DeviceInternal model
 * must already hold a device before its ChannelCreated event is projected.
 */
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.DeviceChannelConnections;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.DevicesInternal;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Events;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Queries.DeviceChannelConnections
{
    public class DeviceChannelConnectionReadModelBuilder : CatchupReadModelBuilderBase
    {
        private readonly IReadModelReader<DeviceInternal> _deviceReader;
        private readonly IReadModelReader<Contract.Contexts.DeviceContext.Queries.DeviceChannelConnections.DeviceChannelConnection> _reader;
        private readonly IReadModelWriter<Contract.Contexts.DeviceContext.Queries.DeviceChannelConnections.DeviceChannelConnection> _writer;

        public DeviceChannelConnectionReadModelBuilder(
            ILogger<DeviceChannelConnectionReadModelBuilder> logger,
            IReadModelReader<DeviceInternal> deviceReader,
            IReadModelWriter<Contract.Contexts.DeviceContext.Queries.DeviceChannelConnections.DeviceChannelConnection> writer,
            IReadModelReader<Contract.Contexts.DeviceContext.Queries.DeviceChannelConnections.DeviceChannelConnection> reader,
            ICatchupSubscriptionHandler subscription,
            IAggregatePositionRepository<DeviceChannelConnectionReadModelBuilder> position,
            IMediator mediator)
             : base(subscription, logger, mediator)
        {
            _deviceReader = deviceReader;
            _writer = writer;
            _reader = reader;

            Register(position, new ProjectionSettings(new List<Type>
            {
                typeof(DeviceAggregate),
                typeof(DeviceSettingsAggregate)
            }, typeof(DeviceChannelConnectionReadModelBuilder)));

            // Each registration binds the HandleAsync overload whose parameter type matches the
            // generic argument, so adding an event type needs both a new overload and a new
            // registration line.
            subscription.RegisterEventHandler<ChannelCreated>(HandleAsync);
            subscription.RegisterEventHandler<DeviceChannelUnavailable>(HandleAsync);
            subscription.RegisterEventHandler<DeviceDeleted>(HandleAsync);
            subscription.RegisterEventHandler<DeviceConnectionSettingChanged>(HandleAsync);
        }

        /// <summary>
        /// Every channel row of the device is rewritten with the new setting, one upsert per row; a
        /// device with no channel rows writes nothing.
        /// </summary>
        private async Task HandleAsync(DeviceConnectionSettingChanged @event)
        {
            var responses = _reader.Get()
                .Where(item => item.DeviceId == @event.AggregateId);

            foreach(var response in responses)
            {
                response.ConnectionSetting = @event.DeviceConnectionSetting;

                await _writer.UpsertAsync(response).ConfigureAwait(false);
            }
        }


        private Task HandleAsync(ChannelCreated @event)
        {
            // Single throws unless exactly one DeviceInternal row matches, so the device must
            // already be projected there; its connection setting at this moment seeds the new row,
            // and later changes arrive only through the setting-changed handler.
            var responseDevice = _deviceReader.Get()
                .Single(item => item.ResponseId == @event.AggregateId);

            var response =
                new Contract.Contexts.DeviceContext.Queries.DeviceChannelConnections.DeviceChannelConnection(
                    @event.ChannelId,
                    @event.VersionNumber,
                    responseDevice.ConnectionSetting,
                    @event.AggregateId,
                    @event.SerialNumber);

            return _writer.UpsertAsync(response);
        }


        private async Task HandleAsync(DeviceChannelUnavailable @event)
        {
            // The channel row is found by comparing its ResponseId with the event's ChannelId; an
            // unknown channel is ignored rather than raising an error.
            var response = _reader.Get()
                .SingleOrDefault(item => item.ResponseId == @event.ChannelId);

            if (response != null)
            {
                await _writer.DeleteAsync(response).ConfigureAwait(false);
            }
        }

        private async Task HandleAsync(DeviceDeleted @event)
        {
            // Removes every channel row whose DeviceId matches the deleted device, one delete call
            // per row.
            var responses = _reader.Get()
                .Where(item => item.DeviceId == @event.AggregateId);

            foreach (var response in responses)
            {
                await _writer.DeleteAsync(response).ConfigureAwait(false);
            }
        }
    }
}
