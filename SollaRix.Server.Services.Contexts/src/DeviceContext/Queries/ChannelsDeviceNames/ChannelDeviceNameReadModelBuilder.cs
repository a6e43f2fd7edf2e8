/*
 * Maintains a flat read model that pairs each available channel with its device's name, fed by
 * events from the device, device settings and channel aggregates. ChannelCreated and
 * ChannelAvailable write a full row from the event, ChannelUnavailable and DeviceDeleted delete
 * rows, and ChannelRenamed and DeviceNameChanged edit stored rows in place. Rows hold the channel
 * id in ResponseId and are grouped by DeviceId, so device events touch every row of that device.
 */
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.ChannelsDeviceNames;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Events;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using MediatR;
using Microsoft.Extensions.Logging;
using ChannelCreated = SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events.ChannelCreated;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Queries.ChannelsDeviceNames;

public class ChannelDeviceNameReadModelBuilder : CatchupReadModelBuilderBase
{
    private readonly IReadModelReader<ChannelDeviceName> _reader;
    private readonly IReadModelWriter<ChannelDeviceName> _writer;

	public ChannelDeviceNameReadModelBuilder(ILogger<ChannelDeviceNameReadModelBuilder> logger, IReadModelWriter<ChannelDeviceName> writer,
                                              IReadModelReader<ChannelDeviceName> reader, ICatchupSubscriptionHandler subscription,
                                              IAggregatePositionRepository<ChannelDeviceNameReadModelBuilder> position, IMediator mediator)
	: base(subscription, logger, mediator)
    {
        base.RestorePriority = 50;
        _writer = writer;
        _reader = reader;
       
        // Registers all three aggregate types as event sources of this one projection.
        Register<ChannelDeviceNameReadModelBuilder>(position, new ProjectionSettings(new List<Type>
        {
            typeof(DeviceAggregate), typeof(DeviceSettingsAggregate), typeof(ChannelAggregate)
        }.AsEnumerable(), typeof(ChannelDeviceNameReadModelBuilder)));


        subscription.RegisterEventHandler<ChannelCreated>(HandleAsync);
        subscription.RegisterEventHandler<DeviceDeleted>(HandleAsync);
        subscription.RegisterEventHandler<ChannelRenamed>(HandleAsync);
        subscription.RegisterEventHandler<ChannelUnavailable>(HandleAsync);
        subscription.RegisterEventHandler<DeviceNameChanged>(HandleAsync);
        subscription.RegisterEventHandler<ChannelAvailable>(HandleAsync);
    }

    private Task HandleAsync(ChannelAvailable @event)
    {
        // Builds the row straight from the event, so a channel that becomes available again gets
        // its names back after an earlier delete.
        return _writer.UpsertAsync(new ChannelDeviceName(@event.AggregateId, @event.VersionNumber, @event.ChannelName, @event.DeviceId, @event.DeviceName));
    }
    private async Task HandleAsync(ChannelRenamed @event)
    {
        // SingleOrDefault lets a rename for a channel with no row pass without effect; it still
        // throws if two rows share the channel id.
        var channel = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);
        if (channel != null)
        {
            channel.ChannelName = @event.ChannelName;
            await _writer.UpsertAsync(channel).ConfigureAwait(false);
        }
    }
    private async Task HandleAsync(DeviceDeleted @event)
    {
        // Matches on DeviceId, because each row stores the device's aggregate id there.
        var all = _reader.Get().Where(item => item.DeviceId == @event.AggregateId);
        foreach (var i in all)
        {
            await _writer.DeleteAsync(i).ConfigureAwait(false);
        }
    }
    private async Task HandleAsync(ChannelUnavailable @event)
    {
        // A channel that already has no row is skipped, so a repeated ChannelUnavailable does
        // nothing.
        var channel = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);
        if (channel is not null)
        {
            await _writer.DeleteAsync(channel).ConfigureAwait(false);
        }
    }
    private Task HandleAsync(ChannelCreated @event)
    {
        // Uses the same row shape as ChannelAvailable; because the row is upserted, a replayed
        // ChannelCreated overwrites it rather than adding a second one.
        return _writer.UpsertAsync(new ChannelDeviceName(@event.AggregateId, @event.VersionNumber, @event.ChannelName, @event.DeviceId, @event.DeviceName));
    }
    private async Task HandleAsync(DeviceNameChanged @event)
    {
        var devices = _reader.Get().Where(item => item.DeviceId == @event.AggregateId); 
        foreach(var device in devices)
        {
            // Only DeviceName changes. Each row of the device is written back separately, so a
            // failure midway leaves some rows renamed and others not.
            device.DeviceName = @event.DeviceName;
            await _writer.UpsertAsync(device).ConfigureAwait(false);
        }
    }
}
