/*
 * Projects electrolyte aggregate events into the electrolyte read model. The constructor sets the
 * restore priority, registers the projection position and hooks one handler per event type into
 * the catch-up subscription, which then calls them. Created writes a new row. Changed and Deleted
 * fetch the existing row by aggregate id and update or remove it.
 */
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

using MediatR;

using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Queries.Electrolytes;

[ComVisible(false)]
public class ElectrolyteListReadModelBuilder : CatchupReadModelBuilderBase
{
    private readonly IReadModelReader<Electrolyte> _reader;
    private readonly IReadModelWriter<Electrolyte> _writer;

    public ElectrolyteListReadModelBuilder(ILogger<ElectrolyteListReadModelBuilder> logger, IReadModelWriter<Electrolyte> writer, IReadModelReader<Electrolyte> reader, ICatchupSubscriptionHandler subscription, IAggregatePositionRepository<ElectrolyteListReadModelBuilder> position, IMediator mediator) : base(subscription, logger, mediator)
    {
        RestorePriority = 30;
        _writer = writer;
        _reader = reader;
        Register(position, new ProjectionSettings(typeof(Aggregates.Electrolytes.Aggreagte.ElectrolyteAggregate), typeof(ElectrolyteListReadModelBuilder)));
        subscription.RegisterEventHandler<Aggregates.Electrolytes.Events.ElectrolyteCreated>(HandleAsync);
        subscription.RegisterEventHandler<Aggregates.Electrolytes.Events.ElectrolyteChanged>(HandleAsync);
        subscription.RegisterEventHandler<Aggregates.Electrolytes.Events.ElectrolyteDeleted>(HandleAsync);
    }

    private Task HandleAsync(Aggregates.Electrolytes.Events.ElectrolyteCreated @event)
    {
        return _writer.UpsertAsync(new Electrolyte(@event.AggregateId, @event.VersionNumber, @event.Matchcode, @event.Description, @event.Base64Picture));
    }

    private Task HandleAsync(Aggregates.Electrolytes.Events.ElectrolyteChanged @event)
    {
        // Single throws InvalidOperationException when no row or more than one row has this id, so
        // a change for an unknown electrolyte fails instead of being skipped as in the electrode
        // builder.
        var item = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        item.Description = @event.Description;
        item.Matchcode = @event.Matchcode;
        item.VersionNumber = @event.VersionNumber;
        item.Base64Picture = @event.Base64Picture;         
        // The writer's task is returned without awaiting it, so a failed write faults the task
        // handed back to the subscription.
        return _writer.UpsertAsync(item);
    }

    private Task HandleAsync(Aggregates.Electrolytes.Events.ElectrolyteDeleted @event)
    {
        var item = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        return _writer.DeleteAsync(item);
    }
}
