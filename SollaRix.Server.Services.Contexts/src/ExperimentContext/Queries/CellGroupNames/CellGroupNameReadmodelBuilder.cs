/*
 * Keeps one counter row per experiment, keyed by the experiment's aggregate id, which numbers the
 * next default cell group name. The constructor registers the projection position for
 * experiment-definition events and wires three handlers. Creation inserts the row with the counter
 * at 1, each created cell group raises it, and deletion removes it. The name query reads this same
 * row. Every handler but creation expects the row to exist already, so an experiment's creation
 * event must be projected before any of its group or delete events.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellGroupNames;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.CellGroupNames;

public class CellGroupNameReadmodelBuilder : CatchupReadModelBuilderBase
{
    private readonly IReadModelReader<CellGroupCounter> _reader;
    private readonly IReadModelWriter<CellGroupCounter> _writer;

    public CellGroupNameReadmodelBuilder(ICatchupSubscriptionHandler subscription,
        IReadModelReader<CellGroupCounter> reader,
        IReadModelWriter<CellGroupCounter> writer,
        ILogger<CellGroupNameReadmodelBuilder> logger,
        IAggregatePositionRepository<CellGroupNameReadmodelBuilder> position,
        IMediator mediator) : base(subscription, logger, mediator)
    {
        _reader = reader;
        _writer = writer;
        Register(position, new ProjectionSettings(typeof(Aggregates.ExperimentDefinitions.Aggregate.ExperimentDefinitionAggregate), typeof(CellGroupNameReadmodelBuilder)));
        subscription.RegisterEventHandler<ExperimentCreated>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentDeleted>(HandleAsync);
        subscription.RegisterEventHandler<CellGroupCreated>(HandleAsync);
    }

    private async Task HandleAsync(ExperimentCreated @event)
    {
        // Starting at 1 makes a fresh experiment offer "Cell Group 1"; after two CellGroupCreated
        // events the counter reads 3.
        var cgc = new CellGroupCounter(@event.AggregateId, 0) { NameCounter = 1 };
        await _writer.UpsertAsync(cgc).ConfigureAwait(false);
    }

    private async Task HandleAsync(ExperimentDeleted @event)
    {
        // Single throws if no row or more than one row matches the experiment id, so this needs
        // exactly one prior creation for the experiment.
        var cgc = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        await _writer.DeleteAsync(cgc).ConfigureAwait(false);
    }

    private async Task HandleAsync(CellGroupCreated @event)
    {
        var cgc = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // The counter only rises in this builder, so a number once handed out is not offered again
        // for the same experiment.
        cgc.NameCounter++;

        await _writer.UpsertAsync(cgc).ConfigureAwait(false);
    }
}
