/*
 * Keeps one free-channels record per device up to date by replaying device aggregate events from a
 * catch-up subscription. A DeviceCreated event writes a record with zero counts, and each channel
 * or cell event after it reads that record, shifts its counts by one and upserts it back. The
 * read, change and write steps run one after another with no lock, so they rely on the
 * subscription delivering events for a device one at a time. Every handler except the
 * DeviceCreated one looks up the record with Single, so it throws when the device's record is
 * missing or appears twice.
 */
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.FreeChannels;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events;
using MediatR;
using Microsoft.Extensions.Logging;
using ChannelCreated = SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events.ChannelCreated;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Queries.FreeChannels
{
    public class FreeChannelsReadModelBuilder : CatchupReadModelBuilderBase
    {
        private readonly IReadModelReader<Contract.Contexts.DeviceContext.Queries.FreeChannels.FreeChannels> _reader;
        private readonly IReadModelWriter<Contract.Contexts.DeviceContext.Queries.FreeChannels.FreeChannels> _writer;

        public FreeChannelsReadModelBuilder(ILogger<FreeChannelsReadModelBuilder> logger,
            IReadModelWriter<Contract.Contexts.DeviceContext.Queries.FreeChannels.FreeChannels> writer, IReadModelReader<Contract.Contexts.DeviceContext.Queries.FreeChannels.FreeChannels> reader, 
            ICatchupSubscriptionHandler subscription, IAggregatePositionRepository<FreeChannelsReadModelBuilder> position, IMediator mediator) : base(subscription, logger, mediator)
        {
            _writer = writer;
            _reader = reader;

            // Hands the position store and the projection settings, which name DeviceAggregate as
            // the source and this builder as the projection, to the base class so the catch-up can
            // track how far it has read.
            Register(position, new ProjectionSettings(typeof(DeviceAggregate), typeof(FreeChannelsReadModelBuilder)));

            // Each event type is routed to the HandleAsync overload that matches it; the
            // ChannelCreated alias above selects the device-events version over the channel-events
            // type.
            subscription.RegisterEventHandler<ChannelCreated>(HandleAsync);
            subscription.RegisterEventHandler<DeviceChannelUnavailable>(HandleAsync);
          
            subscription.RegisterEventHandler<CellInserted>(HandleAsync);
            subscription.RegisterEventHandler<CellRemoved>(HandleAsync);

            subscription.RegisterEventHandler<DeviceCreated>(HandleAsync);

            AddMandatoryRecord();
        }

        private Task HandleAsync(DeviceCreated @event)
        {
            // The new record starts at 0 channels and 0 free channels, and later ChannelCreated
            // events count up from there.
            return _writer.UpsertAsync(new Contract.Contexts.DeviceContext.Queries.FreeChannels.FreeChannels(@event.AggregateId, 0, 0, 0));
        }

        private void AddMandatoryRecord()
        {
        }

        private Task HandleAsync(DeviceChannelUnavailable @event)
        {
            // Single throws unless exactly one record carries this device id, which ties this
            // handler to an earlier DeviceCreated for the same aggregate.
            var device = _reader.Get().Single(x => x.ResponseId == @event.AggregateId);
            // A channel going unavailable leaves the device entirely, so it drops out of both the
            // total and the free count; for example, 4 channels with 3 free become 3 with 2 free.
            device.NumberOfChannels--;
            device.NumberOfFreeChannels--;
            return _writer.UpsertAsync(device);
        }

        private Task HandleAsync(ChannelCreated @event)
        {
            var device = _reader.Get().Single(x => x.ResponseId == @event.AggregateId);
            device.NumberOfChannels++;
            device.NumberOfFreeChannels++;
            return _writer.UpsertAsync(device);
        }

        private Task HandleAsync(CellRemoved @event)
        {
            var device = _reader.Get().Single(x => x.ResponseId == @event.AggregateId);
            // Removing a cell frees a channel without changing the total; for example, 4 channels
            // with 1 free become 4 with 2 free. CellInserted below does the reverse.
            device.NumberOfFreeChannels++;
            return _writer.UpsertAsync(device);
        }

        private Task HandleAsync(CellInserted @event)
        {
            var device = _reader.Get().Single(x => x.ResponseId == @event.AggregateId);
            device.NumberOfFreeChannels--;
            return _writer.UpsertAsync(device);
        }
    }
}
