/*
 * Sends a channel reset to a controller only when two conditions hold together: a reset was
 * requested and the channel is available. Each channel or device event loads or creates one
 * ChannelResetRequest record, keyed by channel and device id, changes it and upserts it. The
 * ResetRequested, ChannelAvailable and ChannelCreated handlers then call ResetIfPossibleAsync.
 * Because both flags are persisted, the two events can arrive in either order: a request made
 * while the channel is unavailable waits until a later ChannelAvailable or ChannelCreated triggers
 * the reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events;
using MediatR;
using Microsoft.Extensions.Logging;
using Aggregates_Channels_Aggregate = SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;
using Aggregates_Devices_Aggregate = SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.ResetChannels;

public class ResetChannelsSaga : SagaBase
{
    private readonly IControllerCollection           _controllerCollection;
    private readonly IReadModelReader<ChannelResetRequest> _reader;
    private readonly IReadModelWriter<ChannelResetRequest> _writer;

    public ResetChannelsSaga(
        ICatchupSubscriptionHandler subscription,
        ILogger<ResetChannelsSaga> logger,
        IMediator mediator,
        SagaSettings settings,
        IAggregatePositionRepository<ResetChannelsSaga> position,
        IControllerCollection controllerCollection,
        IReadModelReader<ChannelResetRequest> reader,
        IReadModelWriter<ChannelResetRequest> writer) : base(subscription, logger, mediator, settings)
    {
        _controllerCollection = controllerCollection;
        _reader              = reader;
        _writer              = writer;
        // Subscribes the saga to events from both the channel and device aggregates through the
        // injected position repository.
        Register<ResetChannelsSaga>(position,
                                    new ProjectionSettings(new List<Type>
                                    {
                                        typeof(Aggregates_Channels_Aggregate.ChannelAggregate),
                                        typeof(Aggregates_Devices_Aggregate.DeviceAggregate)
                                    }, typeof(ResetChannelsSaga)));

        subscription.RegisterEventHandler<ResetRequested>(HandleAsync);
        subscription.RegisterEventHandler<ResetFinished>(HandleAsync);
        subscription.RegisterEventHandler<DeviceChannelRemoved>(HandleAsync);
        subscription.RegisterEventHandler<ChannelAvailable>(HandleAsync);
        subscription.RegisterEventHandler<Aggregates.Channels.Events.ChannelCreated>(HandleAsync);
        subscription.RegisterEventHandler<ChannelUnavailable>(HandleAsync);
    }

    private async Task HandleAsync(ChannelUnavailable @event)
    {
        // Only clears availability and never resets; a pending request stays pending until the
        // channel becomes available again.
        var channelResetRequest = LoadOrCreate(@event.AggregateId, @event.DeviceId);
        channelResetRequest.ChannelAvailable = false;
        await _writer.UpsertAsync(channelResetRequest).ConfigureAwait(false);
    }

    private Task HandleAsync(ChannelAvailable @event) => ChannelAvailableAsync(@event.AggregateId, @event.DeviceId);

    /// <summary>
    /// A new channel is available, as the channel aggregate takes it.
    /// </summary>
    private Task HandleAsync(Aggregates.Channels.Events.ChannelCreated @event) => ChannelAvailableAsync(@event.AggregateId, @event.DeviceId);

    /// <summary>
    /// Shared by ChannelAvailable and ChannelCreated. The flag is upserted before the reset
    /// attempt, so the stored state holds even if the reset fails or throws.
    /// </summary>
    private async Task ChannelAvailableAsync(Guid channelId, Guid deviceId)
    {
        var request = LoadOrCreate(channelId, deviceId);
        request.ChannelAvailable = true;
        await _writer.UpsertAsync(request).ConfigureAwait(false);
        await ResetIfPossibleAsync(request).ConfigureAwait(false);
    }

    private async Task HandleAsync(DeviceChannelRemoved @event)
    {
        // we do not know the DeviceId in channel events. Load items through LINQ
        var requests= _reader.Get().AsQueryable().Where(i => i.ResponseId == @event.ChannelId).ToList();
        // remove all reset request without a device
        foreach(var request in requests)
        {
            // Deletes every record for the channel, whatever its DeviceId; an unknown channel
            // matches nothing and deletes nothing.
            await _writer.DeleteAsync(request).ConfigureAwait(false);
        }
    }

    private async Task HandleAsync(ResetFinished @event)
    {
        // Clearing the flag stops later availability events from resetting the channel again. If
        // no record exists, one is created and stored with ResetRequested false.
        var channelResetRequest = LoadOrCreate(@event.AggregateId, @event.DeviceId);
        channelResetRequest.ResetRequested = false;
        await _writer.UpsertAsync(channelResetRequest).ConfigureAwait(false);
    }

    private async Task HandleAsync(ResetRequested @event)
    {
        var request = LoadOrCreate(@event.AggregateId, @event.DeviceId);
        request.ResetRequested = true;
        await _writer.UpsertAsync(request).ConfigureAwait(false);
        await ResetIfPossibleAsync(request).ConfigureAwait(false);
    }

    private ChannelResetRequest LoadOrCreate(Guid channelId, Guid deviceId)
    {
        // SingleOrDefault throws if more than one record matches the channel and device pair. A
        // newly created record is not stored until the caller upserts it.
        var channelResetRequest = _reader.Get().SingleOrDefault(i => i.ResponseId == channelId && i.DeviceId == deviceId);
        if(channelResetRequest is null)
        {
            channelResetRequest          = new ChannelResetRequest(channelId);
            channelResetRequest.DeviceId = deviceId;
        }

        return channelResetRequest;
    }

    private async Task ResetIfPossibleAsync(ChannelResetRequest request)
    {
        // Example: a ResetRequested event that arrives while ChannelAvailable is false only stores
        // the request. A later ChannelAvailable sets both flags true and the reset is sent. A
        // failed or skipped reset is only logged and ResetRequested stays true, so the next
        // qualifying event tries again.
        if(request.ChannelAvailable && request.ResetRequested)
        {
            var deviceConnection = _controllerCollection.GetConnection(request.DeviceId);
            if(deviceConnection is not null)
            {
                if(!await deviceConnection.ResetChannelAsync(request.ResponseId, CancellationToken.None).ConfigureAwait(false))
                {
                    Logger.LogWarning("Reset of channel {ChannelId} failed", request.ResponseId);
                }
            }
            else
            {
                Logger.LogError("Connection to controller {DeviceId} not found and unable to reset channel {ChannelId}", request.DeviceId, request.ResponseId);
            }
        }
    }
}
