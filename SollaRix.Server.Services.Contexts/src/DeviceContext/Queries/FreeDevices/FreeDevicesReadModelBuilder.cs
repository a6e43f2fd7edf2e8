/*
 * Maintains a list of devices with their names and free-channel counts, built from device-settings
 * events and device events. DeviceSettingsCreated adds a record, DeviceNameChanged renames it and
 * DeviceSettingsDeleted removes it, while channel and cell events move ChannelsFree up or down by
 * one. Records are matched by the event's AggregateId, whichever of the two aggregates raised the
 * event. Almost every handler uses Single and so expects the record to exist already.
 * DeviceChannelUnavailable is the one exception: when the record is missing, it skips the event
 * instead of failing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.FreeDevices;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Events;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate;
using MediatR;
using Microsoft.Extensions.Logging;
using ChannelCreated = SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events.ChannelCreated;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Queries.FreeDevices
{
    public class FreeDevicesReadModelBuilder : CatchupReadModelBuilderBase
    {
        private readonly IReadModelReader<FreeDevice> _reader;
        private readonly IReadModelWriter<FreeDevice> _writer;

        public FreeDevicesReadModelBuilder(ILogger<FreeDevicesReadModelBuilder> logger,
            IReadModelWriter<FreeDevice> writer, IReadModelReader<SollaRix.Server.Contract.Contexts.DeviceContext.Queries.FreeDevices.FreeDevice> reader, 
            ICatchupSubscriptionHandler subscription, IAggregatePositionRepository<FreeDevicesReadModelBuilder> position, IMediator mediator) : base(subscription, logger, mediator)
        {
            _writer = writer;
            _reader = reader;

            // Both aggregate types are listed so that events from device streams and from
            // device-settings streams reach this one projection.
            Register(position, new ProjectionSettings(
                new[] {
                    typeof(DeviceAggregate),
                    typeof(DeviceSettingsAggregate)
                    },
                typeof(FreeDevicesReadModelBuilder)
            ));

            subscription.RegisterEventHandler<ChannelCreated>(HandleAsync);
            subscription.RegisterEventHandler<DeviceChannelUnavailable>(HandleAsync);
            subscription.RegisterEventHandler<CellInserted>(HandleAsync);
            subscription.RegisterEventHandler<CellRemoved>(HandleAsync);
            subscription.RegisterEventHandler<DeviceSettingsCreated>(HandleAsync);
            subscription.RegisterEventHandler<DeviceNameChanged>(HandleAsync);
            subscription.RegisterEventHandler<DeviceSettingsDeleted>(HandleAsync);


        }

        private Task HandleAsync(DeviceSettingsDeleted @event)
        {
            var device = _reader.Get()
                .Single(item => item.ResponseId == @event.AggregateId);
            // The whole record is deleted rather than flagged, so the device vanishes from
            // GetAllFreeDevices results.
            return _writer.DeleteAsync(device);
        }

        private Task HandleAsync(DeviceNameChanged @event)
        {
            var device = _reader.Get()
                .Single(item => item.ResponseId == @event.AggregateId);
            device.DeviceName = @event.DeviceName;

            return _writer.UpsertAsync(device);
        }

        private Task HandleAsync(DeviceSettingsCreated @event)
        {
            // The record takes the settings aggregate's id, version and name, and both numeric
            // fields start at 0.
            return _writer.UpsertAsync(
                new FreeDevice(@event.AggregateId, @event.VersionNumber, @event.DeviceName, 0, 0));
        }

        private async Task HandleAsync(DeviceChannelUnavailable @event)
        {
            // SingleOrDefault means that a device without a record is ignored here instead of
            // throwing; if two records match, it still throws.
            var device = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);
            if (device != null)
            {
                // An unavailable channel is no longer free, so a device with 2 free channels drops
                // to 1.
                device.ChannelsFree--;
                await _writer.UpsertAsync(device).ConfigureAwait(false);
            }
        }

        private Task HandleAsync(ChannelCreated @event)
        {
            var device = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
            // A new channel adds one free slot, taking ChannelsFree from 0 to 1, for example.
            device.ChannelsFree++;
            return _writer.UpsertAsync(device);
        }

        private Task HandleAsync(CellRemoved @event)
        {
            var device = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
            // Taking a cell out frees the channel it held, so ChannelsFree goes up by one.
            device.ChannelsFree++;
            return _writer.UpsertAsync(device);
        }

        private Task HandleAsync(CellInserted @event)
        {
            var device = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
            // Putting a cell in occupies a channel, so ChannelsFree goes down by one; for example,
            // 1 becomes 0.
            device.ChannelsFree--;
            return _writer.UpsertAsync(device);
        }
    }
}
