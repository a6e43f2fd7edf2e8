/*
 * Keeps the sealing ring read model in step with sealing ring events. A create inserts a new row,
 * a change overwrites matchcode, description, picture and version on the stored row, and a delete
 * removes it. It reads no other read model, so its rows depend only on sealing ring events.
 */
namespace SollaRix.Server.Services.Contexts.MaterialContext.Queries.SealingRings;

using System.Runtime.InteropServices;

using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.SealingRings.Aggregate;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.SealingRings.Events;

using MediatR;

using Microsoft.Extensions.Logging;

[ComVisible(false)]
public class SealingRingListReadModelBuilder : CatchupReadModelBuilderBase
{
    private readonly IReadModelReader<SealingRing> _reader;
    private readonly IReadModelWriter<SealingRing> _writer;

    public SealingRingListReadModelBuilder
        (
            ILogger<SealingRingListReadModelBuilder> logger,
            IReadModelWriter<SealingRing> writer,
            IReadModelReader<SealingRing> reader,
            ICatchupSubscriptionHandler subscription,
            IAggregatePositionRepository<SealingRingListReadModelBuilder> position,
            IMediator mediator
        )
        : base(subscription, logger, mediator)
    {
        RestorePriority = 30;
        _writer = writer;
        _reader = reader;

        // Only the sealing ring aggregate is projected, since no field here depends on another
        // aggregate.
        Register(position, new ProjectionSettings(typeof(SealingRingAggregate), typeof(SealingRingListReadModelBuilder)));

        subscription.RegisterEventHandler<SealingRingCreated>(HandleAsync);
        subscription.RegisterEventHandler<SealingRingChanged>(HandleAsync);
        subscription.RegisterEventHandler<SealingRingDeleted>(HandleAsync);
    }

    /// <summary>
    /// The event's AggregateId becomes the row's response id, which the change and delete handlers
    /// and the single query look up.
    /// </summary>
    private Task HandleAsync(SealingRingCreated @event) => _writer.UpsertAsync(new SealingRing(@event.AggregateId, @event.VersionNumber, @event.Matchcode, @event.Description, @event.Base64Picture));

    private Task HandleAsync(SealingRingChanged @event)
    {
        // Single throws when no row or several rows have the id, so a change for an unknown ring
        // fails instead of creating one.
        var sealingRing = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);

        sealingRing.Description = @event.Description;
        sealingRing.Matchcode = @event.Matchcode;
        sealingRing.VersionNumber = @event.VersionNumber;
        sealingRing.Base64Picture = @event.Base64Picture;

        return _writer.UpsertAsync(sealingRing);
    }

    private Task HandleAsync(SealingRingDeleted @event)
    {
        // Single here too, so deleting a ring that has no row throws.
        var sealingRing = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);

        return _writer.DeleteAsync(sealingRing);
    }
}
