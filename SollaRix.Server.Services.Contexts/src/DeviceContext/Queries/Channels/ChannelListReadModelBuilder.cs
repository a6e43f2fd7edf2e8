/*
 * Keeps the channel list read model in step with channel aggregate events and mirrors the channels
 * in a shared dictionary keyed by device id and channel id. Each specific handler reads the stored
 * channel, changes its cell or deletion fields, upserts it, and then calls the generic handler,
 * which stamps the event's version on every stored channel with that channel id. The cache is
 * seeded from the store at construction, gains an entry on ChannelCreated and loses it on
 * ChannelUnavailable.
 */
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.Channels;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using MediatR;
using Microsoft.Extensions.Logging;
using SollaRix.Server.Contract.Connections.Query.Statistics.Collector.Messages;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Queries.Channels;

public class ChannelListReadModelBuilder : CatchupReadModelBuilderBase
{
    private readonly IReadModelReader<Channel> _reader;
    private readonly IDictionary<ChannelKey, Channel> _cache;
    private readonly IReadModelWriter<Channel> _writer;


    public ChannelListReadModelBuilder(IDictionary<ChannelKey, Channel> cache, ILogger<ChannelListReadModelBuilder> logger,
                                              IReadModelWriter<Channel> writer, IReadModelReader<Channel> reader, ICatchupSubscriptionHandler subscription,
                                              IAggregatePositionRepository<ChannelListReadModelBuilder> position, IMediator mediator)
        : base(subscription, logger, mediator)
    {
        _cache = cache;
        _writer = writer;
        _reader = reader;
            
        // Registers this builder's catch-up position with the channel aggregate as its only event
        // source.
        Register<ChannelListReadModelBuilder>(position,
            new ProjectionSettings(typeof(Aggregates.Channels.Aggregate.ChannelAggregate), typeof(ChannelListReadModelBuilder)));

        // Events with no specific handler fall through to the generic handler, which only advances
        // the version of the event's channel.
        subscription.NotProcessedCallback = HandleAsync;

        subscription.RegisterEventHandler<ChannelCreated>(HandleAsync);
        // ChannelRemoved has no overload of its own in this class, so it binds to the
        // IAggregateEvent handler and only has its version advanced.
        subscription.RegisterEventHandler<ChannelRemoved>(HandleAsync);
        subscription.RegisterEventHandler<ChannelUnavailable>(HandleAsync);
        subscription.RegisterEventHandler<CellInserted>(HandleAsync);
        subscription.RegisterEventHandler<CellRemoved>(HandleAsync);

        // Every stored channel is added, including ones already flagged as deleted.
        // IDictionary.Add rejects a key that is already present, so the injected cache must not
        // already hold these keys.
        foreach (var c  in _reader.Get())
            _cache.Add(new ChannelKey(c.DeviceId, c.ResponseId), c);
    }

    /// <summary>
    /// Stamps the event version on every channel whose channel id equals the event's aggregate id,
    /// so the stored version follows the event stream.
    /// </summary>
    private async Task HandleAsync(IAggregateEvent @event)
    {
        var collection = _reader.Get().Where(item => item.ResponseId == @event.AggregateId);

        foreach (var model in collection)
        {
            model.VersionNumber = @event.VersionNumber;
            await _writer.UpsertAsync(model).ConfigureAwait(false);
        }
    }
    private async Task HandleAsync(CellRemoved @event)
    {
        // Single throws if no stored channel, or more than one, has this channel id, so a cell
        // event for an unknown channel fails the handler.
        var channel = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);             
        channel.CellId = Guid.Empty;
        channel.IsCellInserted = false;

        await _writer.UpsertAsync(channel).ConfigureAwait(false);
        await HandleAsync((IAggregateEvent)@event).ConfigureAwait(false);
    }
    private async Task HandleAsync(CellInserted @event)
    {
        var channel = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        channel.CellId = @event.CellId;
        channel.IsCellInserted = true;

        await _writer.UpsertAsync(channel).ConfigureAwait(false);
        await HandleAsync((IAggregateEvent)@event).ConfigureAwait(false);
    }
    private async Task HandleAsync(ChannelCreated @event)
    {
        // A new channel starts with no cell: IsCellInserted is false and the cell id is empty.
        var channel = new Channel(@event.AggregateId, @event.VersionNumber, @event.DeviceId, @event.ChannelName, false, Guid.Empty);

        await _writer.UpsertAsync(channel).ConfigureAwait(false);
        await HandleAsync((IAggregateEvent)@event).ConfigureAwait(false);

        // The cache entry is added only after both writes complete; a second ChannelCreated for
        // the same device and channel would make Add throw.
        _cache.Add(new ChannelKey(channel.DeviceId, channel.ResponseId), channel);
    }
    private async Task HandleAsync(ChannelUnavailable @event)
    {
        var channel = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);

        // The row is kept with IsDeleted set rather than removed, so queries filter on that flag,
        // as GetAllChannelsPerDevice does.
        channel.IsDeleted = true;

        await _writer.UpsertAsync(channel).ConfigureAwait(false);
        await HandleAsync((IAggregateEvent)@event).ConfigureAwait(false);

        var key = new ChannelKey(channel.DeviceId, channel.ResponseId);
        _cache.Remove(key);
    }



}
