/*
 * Projects material type aggregate events into the material type read model: a create inserts a
 * row, a change overwrites it in place, and a delete removes it. The lower plunger builder reads
 * this model to resolve the types it copies onto its rows and to find the "--" fallback.
 */
namespace SollaRix.Server.Services.Contexts.MaterialContext.Queries.MaterialTypes;

using System.Runtime.InteropServices;

using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.MaterialTypes.Aggregate;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.MaterialTypes.Events;

using MediatR;

using Microsoft.Extensions.Logging;

[ComVisible(false)]
public class MaterialTypeListReadModelBuilder : CatchupReadModelBuilderBase
{
    private readonly IReadModelReader<MaterialType> _reader;
    private readonly IReadModelWriter<MaterialType> _writer;

    public MaterialTypeListReadModelBuilder
        (
            ILogger<MaterialTypeListReadModelBuilder> logger,
            IReadModelWriter<MaterialType> writer,
            IReadModelReader<MaterialType> reader,
            ICatchupSubscriptionHandler subscription,
            IAggregatePositionRepository<MaterialTypeListReadModelBuilder> position,
            IMediator mediator
        )
        : base(subscription, logger, mediator)
    {
        // Set to 20, below the 30 of the lower plunger builder that reads this model; the base
        // class decides what the number does.
        RestorePriority = 20;
        _writer = writer;
        _reader = reader;

        Register(position, new ProjectionSettings(typeof(MaterialTypeAggregate), typeof(MaterialTypeListReadModelBuilder)));

        subscription.RegisterEventHandler<MaterialTypeCreated>(HandleAsync);
        subscription.RegisterEventHandler<MaterialTypeChanged>(HandleAsync);
        subscription.RegisterEventHandler<MaterialTypeDeleted>(HandleAsync);
    }

    private Task HandleAsync(MaterialTypeCreated @event) => _writer.UpsertAsync(new MaterialType(@event.AggregateId, @event.VersionNumber, @event.Name, @event.ShortName, @event.IsReuseable));

    private Task HandleAsync(MaterialTypeChanged @event)
    {
        // Single throws when no row or several rows have the id, so a change for an unknown type
        // fails the handler.
        var materialType = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);

        materialType.Name = @event.Name;
        materialType.IsReuseable = @event.IsReuseable;
        materialType.ShortName = @event.ShortName;
        materialType.VersionNumber = @event.VersionNumber;

        return _writer.UpsertAsync(materialType);
    }

    private Task HandleAsync(MaterialTypeDeleted @event)
    {
        var materialType = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);

        // The version is stamped on the row before DeleteAsync, so the writer receives the delete
        // event's version rather than that of the last change.
        materialType.VersionNumber = @event.VersionNumber;

        return _writer.DeleteAsync(materialType);
    }
}
