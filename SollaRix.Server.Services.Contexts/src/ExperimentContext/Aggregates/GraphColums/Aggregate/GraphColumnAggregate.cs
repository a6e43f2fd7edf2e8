/*
 * Keeps the ordered list of graph ids in one graph column as an event-sourced aggregate. Each
 * Process handler checks the command against the snapshot's GraphEntities list, records failures
 * with AddValidationFailure and adds events only while IsValid holds. The Hydrate methods replay
 * those events into the same list, so every position in an event is a list index. Moving a graph
 * emits two position events that swap it with its neighbour, and removing one emits a position
 * event for each graph after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Events;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate;

public class GraphColumnAggregate : AggregateBase
{
    /// <summary>
    /// Live state rebuilt by the hydrators; the order of GraphEntities is the order the position
    /// events refer to.
    /// </summary>
    private GraphColumnSnapshot _snapshot;

    /// <summary>
    /// Both public constructors chain here, so every processor and hydrator is registered before
    /// events are replayed or a creation event is added.
    /// </summary>
    private GraphColumnAggregate(ILogger logger) : base(logger)
    {
        _snapshot = CreateSnapshot<GraphColumnSnapshot>();

        RegisterProcessor<DeleteGraphColumn>(Process);
        RegisterProcessor<AddGraph>(Process);
        RegisterProcessor<RemoveGraph>(Process);
        RegisterProcessor<DuplicateGraphColumnFinish>(Process);
        RegisterProcessor<IncrementGraphOrder>(Process);
        RegisterProcessor<DecrementGraphOrder>(Process);
        RegisterHydrator<GraphAdded>(Hydrate);
        RegisterHydrator<GraphRemoved>(Hydrate);
        RegisterHydrator<GraphPositionInListChanged>(Hydrate);
        RegisterHydrator<GraphColumnDeleted>(Hydrate);
    }

    public GraphColumnAggregate(IEnumerable<IAggregateEvent> events, ILogger logger) : this(logger)
    {
        HydrateWith(events);
    }

    /// <summary>
    /// When validation fails, this returns before GraphColumnCreated is added.
    /// </summary>
    public GraphColumnAggregate(CreateGraphColumn command, ILogger logger) : this(logger)
    {
        AddCommandValidations(command);
        if (!IsValid)
        {
            return;
        }

        var @event = ToEvent<GraphColumnCreated>(command);
        @event.Name = command.Name;
        @event.IsDefaultGraphColumn = command.IsDefaultGraphColumn;
        AddEvent(@event);
    }

    public override ISnapshot Snapshot
    {
        get => _snapshot;
        // A snapshot that is not a GraphColumnSnapshot makes this cast throw InvalidCastException.
        protected set => _snapshot = (GraphColumnSnapshot)value;
    }

    /// <summary>
    /// Swaps the graph with the one before it. Example: in [A, B, C], moving C gives index 2; the
    /// events put C at 1 and then B at 2, and replaying them yields [A, C, B].
    /// </summary>
    private void Process(DecrementGraphOrder command)
    {
        CheckThatGraphExists(command);
        if (!IsValid)
        {
            return;
        }

        var graphIdNearby = Guid.Empty;

        // Single relies on the existence check above and on AddGraph rejecting duplicate ids; two
        // matches would make it throw.
        var index = _snapshot.GraphEntities.IndexOf(_snapshot.GraphEntities.Single(item => item.GraphId == command.GraphId));
        // The first graph cannot move further up, so this records a failure and the IsValid check
        // below stops before any event is added.
        if(index == 0) 
        {
            AddValidationFailure(new FluentValidation.Results.ValidationFailure("GraphId", "Minimum Position reached") { ErrorCode = "GraphColumn-3" });
        }
        else 
        {
            graphIdNearby = _snapshot.GraphEntities[index - 1].GraphId;
        }
        
        if (!IsValid)
        {
            return;
        }

        var @event = ToEvent<GraphPositionInListChanged>(command);
        @event.ExperimentId = command.ExperimentId;
        @event.GraphId = command.GraphId;
        @event.PositionInList = index - 1;
        AddEvent(@event);

        var @eventNearbyElement = ToEvent<GraphPositionInListChanged>(@event);
        @eventNearbyElement.ExperimentId = command.ExperimentId;
        @eventNearbyElement.GraphId = graphIdNearby;
        @eventNearbyElement.PositionInList = index;
        AddEvent(@eventNearbyElement);

    }


    /// <summary>
    /// Mirror of the decrement: swaps the graph with the one after it. Example: in [A, B, C],
    /// moving A puts A at 1 and B at 0, giving [B, A, C].
    /// </summary>
    private void Process(IncrementGraphOrder command)
    {
        CheckThatGraphExists(command);
        if (!IsValid)
        {
            return;
        }

        var graphIdNearby = Guid.Empty;

        var index = _snapshot.GraphEntities.IndexOf(_snapshot.GraphEntities.Single(item => item.GraphId == command.GraphId));
        var maxIndex = _snapshot.GraphEntities.Count - 1;
        // The last graph has no neighbour after it; on an empty list the existence check has
        // already failed.
        if(index == maxIndex) 
        {
            AddValidationFailure(new FluentValidation.Results.ValidationFailure("GraphId", "Maximum Position reached") { ErrorCode = "ComposerId-2" });
        }
        else 
        {
            graphIdNearby = _snapshot.GraphEntities[index + 1].GraphId;
        }
        
        if (!IsValid)
        {
            return;
        }


        var @event = ToEvent<GraphPositionInListChanged>(command);
        @event.ExperimentId = command.ExperimentId;
        @event.GraphId = command.GraphId;
        @event.PositionInList = index + 1;
        AddEvent(@event);

        var @eventNearbyElement = ToEvent<GraphPositionInListChanged>(@event);
        @eventNearbyElement.ExperimentId = command.ExperimentId;
        @eventNearbyElement.GraphId = graphIdNearby;
        @eventNearbyElement.PositionInList = index;
        AddEvent(@eventNearbyElement);
    }

    /// <summary>
    /// No checks here; replaying the event only sets IsDeleted.
    /// </summary>
    private void Process(DeleteGraphColumn command)
    {
        var @event = ToEvent<GraphColumnDeleted>(command);
        AddEvent(@event);
    }

    /// <summary>
    /// A repeated GraphId is rejected, which keeps the Single lookups in the other handlers and
    /// hydrators to one match.
    /// </summary>
    private void Process(AddGraph command)
    {
        if (_snapshot.GraphEntities.Any(item => item.GraphId == command.GraphId))
        {
            AddValidationFailure(new FluentValidation.Results.ValidationFailure("GraphId", "GraphId already exists") { ErrorCode = nameof(GraphColumnAggregate) + "_1" });
        }

        if (!IsValid)
        {
            return;
        }

        var @event = ToEvent<GraphAdded>(command);
        @event.ExperimentId = command.ExperimentId;
        @event.GraphId = command.GraphId;
        @event.Name = command.Name;
        // Count is the next free index and matches the append in Hydrate(GraphAdded): with three
        // graphs, the new one gets position 3.
        @event.PositionInList = _snapshot.GraphEntities.Count;
        @event.LayoutSettings = command.LayoutSettings;
        @event.CanOpenSettingsWhenAdded = command.CanOpenSettingsWhenAdded;

        AddEvent(@event);
    }

    private void Process(RemoveGraph command)
    {
        CheckThatGraphExists(command);
        if (!IsValid)
        {
            return;
        }

       var graphToRemove = _snapshot.GraphEntities.First(item => item.GraphId == command.GraphId);

       // ToList fixes the later graphs before GraphRemoved is added, so the loop visits them
       // whatever the snapshot then holds. Example: in [A, B, C, D], removing B selects C and D.
       var graphListToUpdatePosition = _snapshot.GraphEntities.Where(graph => _snapshot.GraphEntities.IndexOf(graphToRemove) < _snapshot.GraphEntities.IndexOf(graph)).ToList();

        var @event = ToEvent<GraphRemoved>(command);
        @event.GraphId = command.GraphId;
        AddEvent(@event);

        // Each position event is built from the event before it, not from the command.
        ICommunicationObject lastCommunicationObject = @event;

        foreach(var graphElement in graphListToUpdatePosition) 
        {
            var eventPositionChange = ToEvent<GraphPositionInListChanged>(lastCommunicationObject);
            eventPositionChange.GraphId = graphElement.GraphId;
            // The position is read from the snapshot when this event is built, after GraphRemoved
            // has been added.
            eventPositionChange.PositionInList = _snapshot.GraphEntities.IndexOf(graphElement);
            AddEvent(eventPositionChange);
            
            lastCommunicationObject = eventPositionChange;
        }
    }

    private void Process(DuplicateGraphColumnFinish command)
    {
        var @event = ToEvent<DuplicateGraphColumnFinished>(command);
        AddEvent(@event);
    }

    /// <summary>
    /// Single throws when the id is missing or repeated, and Move throws
    /// ArgumentOutOfRangeException when the position lies outside the list.
    /// </summary>
    private void Hydrate(GraphPositionInListChanged @event)
    {
        var graphEntity = _snapshot.GraphEntities.Single(item => item.GraphId == @event.GraphId);

        var index = _snapshot.GraphEntities.IndexOf(graphEntity);
        if(index != @event.PositionInList) 
        {
            _snapshot.GraphEntities.Move(index, @event.PositionInList);
        }        
       
    }

    private void Hydrate(GraphColumnDeleted @event)
    {
        IsDeleted = true;
    }

    private void Hydrate(GraphAdded @event)
    {
        _snapshot.GraphEntities.Add(new GraphEntity { GraphId = @event.GraphId });
    }

    private void Hydrate(GraphRemoved @event)
    {
        var graph = _snapshot.GraphEntities.Single(item => item.GraphId == @event.GraphId);
        _snapshot.GraphEntities.Remove(graph);
    }

    /// <summary>
    /// Shared by the move and remove handlers; on an empty list All is true, so the check fails.
    /// </summary>
    private void CheckThatGraphExists(IGraphId command)
    {
        if (_snapshot.GraphEntities.All(item => item.GraphId != command.GraphId))
        {
            AddValidationFailure(new FluentValidation.Results.ValidationFailure("GraphId", "Id does not exist") { ErrorCode = nameof(GraphColumnAggregate) + "_5" });
        }
    }
}
