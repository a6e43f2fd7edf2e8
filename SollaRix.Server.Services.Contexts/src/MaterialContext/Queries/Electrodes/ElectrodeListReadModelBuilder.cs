/*
 * Keeps the electrode read model in step with the electrode aggregate's events. The constructor
 * sets RestorePriority to 30, registers a stored position for this projection and hooks one
 * handler per event type into the catch-up subscription, which then calls the three HandleAsync
 * overloads. Created inserts a fresh row. Changed and Deleted first look the row up by aggregate
 * id through the reader, then write or remove it through the writer.
 */
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

using MediatR;

using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Queries.Electrodes;

[ComVisible(false)]
public class ElectrodeListReadModelBuilder : CatchupReadModelBuilderBase
{
    private readonly IReadModelReader<Electrode> _reader;
    private readonly IReadModelWriter<Electrode> _writer;

    public ElectrodeListReadModelBuilder(ILogger<ElectrodeListReadModelBuilder> logger, IReadModelWriter<Electrode> writer, IReadModelReader<Electrode> reader, ICatchupSubscriptionHandler subscription, IAggregatePositionRepository<ElectrodeListReadModelBuilder> position, IMediator mediator) : base(subscription, logger, mediator)
    {
        RestorePriority = 30;
        _writer = writer;
        _reader = reader;
        // Pairs the position repository with this projection and the electrode aggregate type
        // before the handlers below are registered.
        Register(position, new ProjectionSettings(typeof(Aggregates.Electrodes.Aggreagte.ElectrodeAggregate), typeof(ElectrodeListReadModelBuilder)));
        subscription.RegisterEventHandler<Aggregates.Electrodes.Events.ElectrodeCreated>(HandleAsync);
        subscription.RegisterEventHandler<Aggregates.Electrodes.Events.ElectrodeChanged>(HandleAsync);
        subscription.RegisterEventHandler<Aggregates.Electrodes.Events.ElectrodeDeleted>(HandleAsync);
    }

    private Task HandleAsync(Aggregates.Electrodes.Events.ElectrodeCreated @event)
    {
        // The new row is keyed by the aggregate id and starts at the event's version number.
        return _writer.UpsertAsync(new Electrode(@event.AggregateId, @event.VersionNumber, @event.Matchcode, @event.Description, @event.Base64Picture));
    }

    private async Task HandleAsync(Aggregates.Electrodes.Events.ElectrodeChanged @event)
    {
        // SingleOrDefault returns null when no row has this id, so a change for an unknown
        // electrode is dropped; two rows with the same id would throw.
        var item = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);        
        if(item != null)
        {
            item.Description = @event.Description;
            item.Matchcode = @event.Matchcode;
            // The row takes the event's version number, so it reflects the latest change applied
            // to it.
            item.VersionNumber = @event.VersionNumber;
            item.Base64Picture = @event.Base64Picture; 
            await _writer.UpsertAsync(item).ConfigureAwait(false);
        }        
    }

    private async Task HandleAsync(Aggregates.Electrodes.Events.ElectrodeDeleted @event)
    {
        // A delete for an id with no row is ignored rather than raising an error.
        var item = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);
        if (item != null)
        {            
            await _writer.DeleteAsync(item).ConfigureAwait(false);
        }
    }
}
