/*
 * Keeps a GraphColumn read model in step with the event stream through a catch-up subscription.
 * Each handler looks up the column whose ResponseId matches the event's AggregateId, changes it in
 * memory and writes it back through the writer. Column events also copy their VersionNumber onto
 * the row. A rename event from the graphs aggregate updates the graph's name in every column that
 * lists that graph. Events that reach the subscription's not-processed callback are passed to the
 * base class's version-number write.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.GraphColumns;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using Graph = SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.GraphColumns.Graph;
using Events = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Events;
using Aggregate = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate;
using GraphsEvents = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Events;
using SollaRix.Server.Contract.Infrastructure.Commands;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.GraphColumns;

public class GraphColumnReadModelBuilder : CatchupReadModelBuilderBase
{
    private readonly IReadModelReader<GraphColumn> _reader;
    private readonly IReadModelWriter<GraphColumn> _writer;
    private readonly ILogger<GraphColumnReadModelBuilder> _logger;

    public GraphColumnReadModelBuilder(ILogger<GraphColumnReadModelBuilder> logger, IReadModelWriter<GraphColumn> writer, IReadModelReader<GraphColumn> reader, ICatchupSubscriptionHandler subscription, IAggregatePositionRepository<GraphColumnReadModelBuilder> position, IMediator mediator) : base(subscription, logger, mediator)
    {
        RestorePriority = 50;
        _writer = writer;
        _reader = reader;
        _logger = logger;

        // Registers this builder's stored position together with settings that link the
        // GraphColumn aggregate type to this projection.
        Register<GraphColumnReadModelBuilder>(position, new ProjectionSettings(typeof(Aggregate.GraphColumnAggregate), typeof(GraphColumnReadModelBuilder)));

        // Events routed to the not-processed callback go to HandleNotProcessedAsync instead of a
        // typed handler.
        subscription.NotProcessedCallback = HandleNotProcessedAsync;
        subscription.RegisterEventHandler<Events.GraphColumnCreated>(HandleAsync);
        subscription.RegisterEventHandler<Events.GraphColumnDeleted>(HandleAsync);

        subscription.RegisterEventHandler<Events.GraphAdded>(HandleAsync);
        subscription.RegisterEventHandler<Events.GraphRemoved>(HandleAsync);

        subscription.RegisterEventHandler<Events.GraphPositionInListChanged>(HandleAsync);
        
        subscription.RegisterEventHandler<GraphsEvents.GraphRenamed>(HandleAsync);
    }

    /// <summary>
    /// The event's AggregateId is the graph's id, not a column's, so every column containing that
    /// graph is updated and each is upserted on its own.
    /// </summary>
    async Task HandleAsync(GraphsEvents.GraphRenamed @event)
    {
        var graphColumns = _reader.Get().Where(item => item.Graphs.Any(graph => graph.GraphId == @event.AggregateId));
        
        foreach (var graphColumn in graphColumns)
        {
            foreach (var graph in graphColumn.Graphs.Where(item => item.GraphId == @event.AggregateId))
            {
                graph.Name = @event.Name;
            }
        
            // VersionNumber is not set here because the version belongs to the graph aggregate,
            // not to the column.
            await _writer.UpsertAsync(graphColumn).ConfigureAwait(false);    
        }
        
    }

    Task HandleAsync(Events.GraphPositionInListChanged @event)
    {
        // Single needs exactly one column with this ResponseId and throws when there is none or
        // more than one. The other column handlers rely on the same rule.
        var graphColumn = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // The graph must already be in the column, or Single throws before anything is written.
        graphColumn.Graphs.Single(item => item.GraphId == @event.GraphId).PositionInList = @event.PositionInList;
        graphColumn.VersionNumber = @event.VersionNumber;
        
        return _writer.UpsertAsync(graphColumn);
    }

    Task HandleAsync(Events.GraphRemoved @event)
    {
        var graphColumn = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        var graph = graphColumn.Graphs.Single(item => item.GraphId == @event.GraphId);
        _logger.LogTrace("Removing Graph {Name} from column: {Id}",graph.Name, graphColumn.ResponseId);
        // The graph is logged before removal so its name is still available to the log line.
        graphColumn.Graphs.Remove(graph);
        graphColumn.VersionNumber = @event.VersionNumber;
        
        return _writer.UpsertAsync(graphColumn);
    }

    Task HandleAsync(Events.GraphAdded @event)
    {
        var graphColumn = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        graphColumn.Graphs.Add(new Graph() { GraphId = @event.GraphId, Name = @event.Name, PositionInList = @event.PositionInList, LayoutSettings = @event.LayoutSettings });
        graphColumn.VersionNumber = @event.VersionNumber;
        
        return _writer.UpsertAsync(graphColumn);
    }

    Task HandleAsync(Events.GraphColumnDeleted @event)
    {
        // The row is deleted outright, so the event's VersionNumber is not stored anywhere.
        var graphColumn = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        return _writer.DeleteAsync(graphColumn);
    }

    Task HandleAsync(Events.GraphColumnCreated @event) => _writer.UpsertAsync(new GraphColumn(@event.AggregateId, @event.VersionNumber, @event.Name));

    Task HandleNotProcessedAsync(IAggregateEvent x)
    {
        // The predicate tells the base method which row to update: the column whose ResponseId
        // equals the event's AggregateId.
        return WriteVersionNumberAsync<GraphColumn>(x, _reader, _writer, item => item.ResponseId == x.AggregateId);
    }

}
