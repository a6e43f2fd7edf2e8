/*
 * Deletes a graph column together with each graph listed for it, by removing the graphs one at a
 * time through the remove command handler and then deleting the column through the delete handler.
 * The list of graph ids per column comes from a read model that this class keeps current from
 * column and graph events received through the catch-up subscription. A single-slot semaphore
 * serializes command handling, and the command path reads the rows the event handlers write.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.RemoveGraphFromGraphColumnSaga;
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using static SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DeleteGraphColumnWithGraphs.DeleteGraphColumnsWithGraphsSaga;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DeleteGraphColumnWithGraphs;

public class DeleteGraphColumnsWithGraphsSaga : SagaBase, IHandleCommand<DeleteGraphColumnWithGraph>
{
    /// <summary>
    /// An initial and maximum count of one lets only one DeleteGraphColumnWithGraph command run at
    /// a time; the event handlers below do not take it.
    /// </summary>
    private readonly SemaphoreSlim _commandHandler = new(1, 1);
    private readonly IReadModelReader<DeleteGraphColumnsWithGraphsSagaGraphColumn> _columnReader;
    private readonly IReadModelWriter<DeleteGraphColumnsWithGraphsSagaGraphColumn> _columnWriter;
    private readonly IHandleCommand<DeleteGraphColumn> _deleteHandler;
    private readonly ILogger<DeleteGraphColumnsWithGraphsSaga> _logger;
    private readonly IHandleCommand<RemoveGraphFromGraphColumn> _removeHandler;

    public DeleteGraphColumnsWithGraphsSaga(
        ICatchupSubscriptionHandler subscription,
        IMediator mediator,
        SagaSettings settings,
        IAggregatePositionRepository<DeleteGraphColumnsWithGraphsSaga> position,
        IHandleCommand<RemoveGraphFromGraphColumn> removeHandler,
        IHandleCommand<DeleteGraphColumn> deleteHandler,
        IReadModelReader<DeleteGraphColumnsWithGraphsSagaGraphColumn> columnReader,
        IReadModelWriter<DeleteGraphColumnsWithGraphsSagaGraphColumn> columnWriter,
        ILogger<DeleteGraphColumnsWithGraphsSaga> logger)
        : base(subscription, logger, mediator, settings)
    {

        _removeHandler = removeHandler;
        _columnReader = columnReader;
        _columnWriter = columnWriter;
        _deleteHandler = deleteHandler;
        _logger = logger;
        // Registers this saga with its position repository, under projection settings that name
        // GraphColumnAggregate and this class.
        Register<DeleteGraphColumnsWithGraphsSaga>(position,
            new ProjectionSettings(typeof(GraphColumnAggregate), typeof(DeleteGraphColumnsWithGraphsSaga)));

        // Each event type is routed to the matching private HandleAsync overload, which is how the
        // read model learns of columns and their graphs.
        subscription.RegisterEventHandler<GraphColumnCreated>(HandleAsync);
        subscription.RegisterEventHandler<GraphColumnDeleted>(HandleAsync);
        subscription.RegisterEventHandler<GraphAdded>(HandleAsync);
        subscription.RegisterEventHandler<GraphRemoved>(HandleAsync);
    }

    /// <inheritdoc />
    public async Task<CommandResult> HandleAsync(DeleteGraphColumnWithGraph command)
    {
        try
        {
            // Once the wait succeeds, the finally releases the slot on each early return and when
            // the loop throws.
            await _commandHandler.WaitAsync().ConfigureAwait(false);

            _logger.LogTrace("Executing {@Command}", command);

            _logger.LogInformation("Deleting GraphColumn {SourceId}", command.AggregateId);

            // An empty Guid ends the command with a Warning-severity result and IsSuccessful
            // false, before any read model lookup, so nothing is removed.
            if (command.AggregateId == default)
            {
                return new CommandResult
                {
                    IsSuccessful = false,
                    ValidationResults = new List<ValidationResult>
                    {
                        new()
                        {
                            Severity = ValidationErrorEnumeration.Warning,
                            ErrorCode = "NotDeleted",
                            ErrorMessage =
                                "GraphColumn and Graphs were not deleted, because of empty GraphColumnId"
                        }
                    }
                };
            }

            // Any Error-severity entry already attached to the command becomes an unsuccessful
            // result without touching the read model or the aggregate.
            if (command.ValidationResult.Any(item => item.Severity == ValidationErrorEnumeration.Error))
            {
                return command.ToUnsuccessfulCommandResult(_logger);
            }

            // Single throws if the read model has no row, or more than one row, for this id, so a
            // GraphColumnCreated event for the column must already have been handled.
            var column = _columnReader.Get().Single(item => item.ResponseId == command.AggregateId);
            // With graph ids A and B, A is removed, then B, and only then is the column deleted;
            // the delete handler's result becomes this command's result.
            foreach (var graphId in column.GraphIds)
            {
                var taskResult =
                    await _removeHandler.HandleAsync(new RemoveGraphFromGraphColumn
                    {
                        AggregateId = command.AggregateId,
                        GraphId = graphId,
                        IsValidated = true,
                        IgnoreConcurrency = true
                    }).ConfigureAwait(false);

                // A failed removal stops the loop with an exception; graphs removed before it stay
                // removed and the column is not deleted.
                if (taskResult.IsSuccessful == false)
                {
                    throw new DeleteGraphColumnWithGraphsException();
                }
            }

            return await _deleteHandler.HandleAsync(new DeleteGraphColumn
            {
                AggregateId = command.AggregateId,
                IsValidated = true,
                IgnoreConcurrency = true
            }).ConfigureAwait(false);
        }
        finally
        {
            _commandHandler.Release();
        }
    }

    /// <summary>
    /// A new column enters the read model with an empty graph list, built from the event's
    /// aggregate id and 0.
    /// </summary>
    private async Task HandleAsync(GraphColumnCreated @event)
    {
        await _columnWriter.UpsertAsync(
            new DeleteGraphColumnsWithGraphsSagaGraphColumn(@event.AggregateId, 0)).ConfigureAwait(false);
    }

    private async Task HandleAsync(GraphColumnDeleted @event)
    {
        // Single again expects exactly one row; dropping it means a deleted column leaves no read
        // model entry.
        var column = _columnReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        await _columnWriter.DeleteAsync(column).ConfigureAwait(false);
    }

    private async Task HandleAsync(GraphAdded @event)
    {
        var column = _columnReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // The graph id is appended to the row's list, and the whole row is upserted back.
        column.GraphIds.Add(@event.GraphId);
        await _columnWriter.UpsertAsync(column).ConfigureAwait(false);
    }

    private async Task HandleAsync(GraphRemoved @event)
    {
        var column = _columnReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // Taking the id out here keeps GraphIds matching the column's current graphs for the
        // delete loop.
        column.GraphIds.Remove(@event.GraphId);
        await _columnWriter.UpsertAsync(column).ConfigureAwait(false);
    }
}
