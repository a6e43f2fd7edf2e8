/*
 * Projects device aggregate events into a read model of registered devices and their channels. The
 * constructor registers a stored position for DeviceAggregate events and binds one handler per
 * event type to the catch-up subscription. DeviceCreated inserts a device with an empty channel
 * list. Later channel events look the device up by ResponseId equal to the event's AggregateId,
 * change its channel list in memory and upsert the whole record. DeviceDeleted removes the record,
 * so each device's events must arrive after its DeviceCreated for the lookups to succeed.
 */
using System.Collections.Generic;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.RegisteredDevices;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Queries.RegisteredDevices;

public class RegisteredDeviceChannelsReadModelBuilder : CatchupReadModelBuilderBase
{
    private readonly IReadModelReader<RegisteredDevice> _reader;
    private readonly IReadModelWriter<RegisteredDevice> _writer;

    public RegisteredDeviceChannelsReadModelBuilder(ILogger<RegisteredDeviceChannelsReadModelBuilder> logger,
                                                    IReadModelWriter<RegisteredDevice>                writer,
                                                    IReadModelReader<RegisteredDevice>                reader,
                                                    ICatchupSubscriptionHandler                       subscription,
                                                    IAggregatePositionRepository<RegisteredDeviceChannelsReadModelBuilder>
                                                                                                                                 position,
                                                    IMediator mediator) : base(
     subscription, logger, mediator)
    {
        _writer = writer;
        _reader = reader;
        // Registers the saved stream position under this builder's type, with DeviceAggregate as
        // the source aggregate, so a restart resumes catch-up from there.
        Register<RegisteredDeviceChannelsReadModelBuilder>(position,
                                                           new ProjectionSettings(
                                                              typeof(DeviceAggregate),
                                                              typeof(RegisteredDeviceChannelsReadModelBuilder)));

        // The generic argument selects the matching private HandleAsync overload, so each event
        // type goes to its own handler below.
        subscription.RegisterEventHandler<DeviceCreated>(HandleAsync);
        subscription.RegisterEventHandler<DeviceDeleted>(HandleAsync);
        subscription.RegisterEventHandler<ChannelCreated>(HandleAsync);
        subscription.RegisterEventHandler<DeviceChannelUnavailable>(HandleAsync);
        subscription.RegisterEventHandler<DeviceChannelAvailable>(HandleAsync);
    }

    /// <summary>
    /// This works the same way as the ChannelCreated handler, so a channel announced by either
    /// event ends up as a single entry.
    /// </summary>
    private Task HandleAsync(DeviceChannelAvailable @event)
    {
        // Single throws when no device, or more than one, has this id, so the device must already
        // have been projected.
        var device = _reader.Get()
                            .Single(item => item.ResponseId == @event.AggregateId);

        var channel = new RegisteredChannel
        {
            ChannelId   = @event.ChannelId,
            ChannelName = @event.Name
        };
        // Skips the write when the channel is already listed: if channel X is present, a second
        // event for X returns without upserting.
        var any = device.Channels.Any(item => item.ChannelId == channel.ChannelId);
        if (any)
            return Task.CompletedTask;

        device.Channels.Add(channel);

        return _writer.UpsertAsync(device);
    }

    #region HandleAsync

    private Task HandleAsync(DeviceCreated e)
    {
        // Starts with an empty, mutable list because the channel handlers Add to and Remove from
        // it on later events.
        return _writer.UpsertAsync(new RegisteredDevice(e.AggregateId, e.VersionNumber, e.DeviceName, new List<RegisteredChannel>()));
    }

    private Task HandleAsync(DeviceDeleted e)
    {
        // Single throws here too if the device is unknown; the fetched instance is then what gets
        // deleted.
        var device = _reader.Get()
                            .Single(item => item.ResponseId == e.AggregateId);
        return _writer.DeleteAsync(device);
    }

    private Task HandleAsync(ChannelCreated e)
    {
        var device = _reader.Get()
                            .Single(item => item.ResponseId == e.AggregateId);

        var channel = new RegisteredChannel
        {
            ChannelId   = e.ChannelId,
            ChannelName = e.Name
        };
        var any = device.Channels.Any(item => item.ChannelId == channel.ChannelId);
        if (any)
            return Task.CompletedTask;

        device.Channels.Add(channel);

        return _writer.UpsertAsync(device);
    }

    /// <summary>
    /// Unlike the other lookups, this one uses SingleOrDefault, so an event for an unknown device
    /// is ignored without a write.
    /// </summary>
    private async Task HandleAsync(DeviceChannelUnavailable @event)
    {
        var device = _reader.Get()
                            .SingleOrDefault(item => item.ResponseId == @event.AggregateId);
        if (device != null)
        {
            // Single requires the channel to be listed exactly once, which the duplicate checks in
            // the add handlers keep true.
            var channel = device.Channels.Single(item => item.ChannelId == @event.ChannelId);
            device.Channels.Remove(channel);

            await _writer.UpsertAsync(device).ConfigureAwait(false);
        }
    }

    #endregion
}
