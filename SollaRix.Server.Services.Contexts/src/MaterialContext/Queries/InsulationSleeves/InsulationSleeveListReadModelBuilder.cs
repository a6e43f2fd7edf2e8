/*
 * Projects insulation sleeve aggregate events into the insulation sleeve read model. The
 * constructor sets the restore priority, registers the stored projection position and hooks one
 * handler per event type into the catch-up subscription. Created upserts a new row. Changed and
 * Deleted fetch the existing row by aggregate id through the reader, then overwrite or remove it
 * through the writer.
 */
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

using MediatR;

using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Queries.InsulationSleeves;

[ComVisible(false)]
public class InsulationSleeveListReadModelBuilder : CatchupReadModelBuilderBase
{
    private readonly IReadModelReader<InsulationSleeve> _reader;
    private readonly IReadModelWriter<InsulationSleeve> _writer;

    public InsulationSleeveListReadModelBuilder(ILogger<InsulationSleeveListReadModelBuilder> logger, IReadModelWriter<InsulationSleeve> writer, IReadModelReader<InsulationSleeve> reader, ICatchupSubscriptionHandler subscription, IAggregatePositionRepository<InsulationSleeveListReadModelBuilder> position, IMediator mediator) : base(subscription, logger, mediator)
    {
        RestorePriority = 30;
        _writer = writer;
        _reader = reader;
        // Binds the position repository to the insulation sleeve aggregate type and this builder,
        // so the subscription knows which stream this projection follows.
        Register(position, new ProjectionSettings(typeof(Aggregates.InsulationSleeves.Aggregate.InsulationSleeveAggregate), typeof(InsulationSleeveListReadModelBuilder)));
        subscription.RegisterEventHandler<Aggregates.InsulationSleeves.Events.InsulationSleeveCreated>(HandleAsync);
        subscription.RegisterEventHandler<Aggregates.InsulationSleeves.Events.InsulationSleeveChanged>(HandleAsync);
        subscription.RegisterEventHandler<Aggregates.InsulationSleeves.Events.InsulationSleeveDeleted>(HandleAsync);
    }

    private Task HandleAsync(Aggregates.InsulationSleeves.Events.InsulationSleeveCreated @event)
    {
        // The new row's id is the aggregate id and its version is the event's, which lets later
        // change and delete events find it.
        return _writer.UpsertAsync(new InsulationSleeve(@event.AggregateId, @event.VersionNumber, @event.Matchcode, @event.Description, @event.Base64Picture));
    }

    private Task HandleAsync(Aggregates.InsulationSleeves.Events.InsulationSleeveChanged @event)
    {
        // Single requires exactly one row with this id and throws InvalidOperationException
        // otherwise, so Changed or Deleted arriving before Created makes the handler fail.
        var item = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        item.Description = @event.Description;
        item.Matchcode = @event.Matchcode;
        item.VersionNumber = @event.VersionNumber;
        item.Base64Picture = @event.Base64Picture;
        return _writer.UpsertAsync(item);
    }

    private Task HandleAsync(Aggregates.InsulationSleeves.Events.InsulationSleeveDeleted @event)
    {
        var item = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);         
        return _writer.DeleteAsync(item);
    }
}
