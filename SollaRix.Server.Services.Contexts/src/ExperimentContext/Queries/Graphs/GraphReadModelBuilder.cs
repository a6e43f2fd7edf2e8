/*
 * Keeps the Graph read model in step with graph aggregate events delivered by a catch-up
 * subscription. The constructor registers this builder's position with the base class and binds
 * one handler to each event type. Each handler loads the affected graph by AggregateId, applies
 * the change, copies the event's VersionNumber, and writes the graph back through the writer.
 * GraphCreated inserts a new entry and GraphDeleted removes it; the other handlers assume the
 * graph already exists.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Graphs;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using MediatR;
using Microsoft.Extensions.Logging;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Events;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.Graphs
{
    public class GraphReadModelBuilder : CatchupReadModelBuilderBase
    { 
        private readonly ILogger<GraphReadModelBuilder> _logger;
        private readonly IReadModelReader<Graph> _reader;
        private readonly IReadModelWriter<Graph> _writer;



        public GraphReadModelBuilder(ILogger<GraphReadModelBuilder> logger, IReadModelWriter<Graph> writer, IReadModelReader<Graph> reader,ICatchupSubscriptionHandler subscription, IAggregatePositionRepository<GraphReadModelBuilder> position, IMediator mediator)
            : base(subscription, logger, mediator)
        {
            RestorePriority = 50;
            _logger = logger;
            _writer = writer;
            _reader = reader;
         
            Register<GraphReadModelBuilder>(position, new(typeof(GraphAggregate), typeof(GraphReadModelBuilder)));

            // Events that the subscription hands to NotProcessedCallback go to cms instead of to
            // one of the typed handlers below.
            subscription.NotProcessedCallback = cms;
            subscription.RegisterEventHandler<SeriesCreated>(HandleAsync);
            subscription.RegisterEventHandler<SeriesDeleted>(HandleAsync);
            subscription.RegisterEventHandler<SeriesNameChanged>(HandleAsync);
            subscription.RegisterEventHandler<GraphRenamed>(HandleAsync);
            subscription.RegisterEventHandler<GraphCreated>(HandleAsync);
            subscription.RegisterEventHandler<GraphDeleted>(HandleAsync);
        }

        private Task HandleAsync(SeriesDeleted @event)
        {
            // Single throws when the graph is absent or duplicated, so GraphCreated must be
            // applied before this handler runs; the series lookup by SeriesId has the same rule.
            var item = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
            var series = item.Series.Single(item => item.SeriesId == @event.SeriesId);
            item.Series.Remove(series);
            item.VersionNumber = @event.VersionNumber;
            return _writer.UpsertAsync(item);
        }

        private Task HandleAsync(SeriesCreated @event)
        {

            var item = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
            // Only the series id and the series name are copied from the event into the new Series
            // entry.
            item.Series.Add(new Series{SeriesId = @event.SeriesId, Name = @event.Series.Name});
            item.VersionNumber = @event.VersionNumber;

            return _writer.UpsertAsync(item);
        }

        private Task HandleAsync(SeriesNameChanged @event)
        {
            var item = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
            // Throws if no series, or more than one series, on the graph has this SeriesId.
            item.Series.Single(series => series.SeriesId == @event.SeriesId).Name = @event.Name;
            item.VersionNumber = @event.VersionNumber;
            return _writer.UpsertAsync(item);
        }

        private Task HandleAsync(GraphRenamed @event)
        {

            var item = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
            item.Name = @event.Name;
            item.VersionNumber = @event.VersionNumber;
            return _writer.UpsertAsync(item);
        }

        private Task HandleAsync(GraphDeleted @event)
        {
            var item = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
            _logger.LogTrace("GraphDeleted, name: {Name} id: {Id}",item.Name,item.ResponseId);
            return _writer.DeleteAsync(item);

        }

        private Task HandleAsync(GraphCreated @event)
        {
            // GetFilteredGraph uses the IsGraphColumnGraph flag set here to keep graph column
            // graphs out of its results.
            return _writer.UpsertAsync(new Graph(@event.AggregateId,@event.VersionNumber,@event.Name,@event.IsGraphColumnGraph));
        }

        private Task cms(IAggregateEvent x)
        {
            // Delegates to the base WriteVersionNumberAsync with a predicate that matches the
            // graph whose ResponseId equals the event's AggregateId.
            return WriteVersionNumberAsync(x, _reader, _writer, item => item.ResponseId == x.AggregateId);
        }
    }
}
