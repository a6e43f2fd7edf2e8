/*
 * Takes a graph out of a graph column in two steps. First it sends RemoveGraph to the column,
 * addressed by the command's AggregateId. Then it sends DeleteGraph to the graph itself, addressed
 * by GraphId. Both inner commands reuse the incoming CorrelationId and set IgnoreConcurrency. A
 * one-slot semaphore makes calls run one at a time, and a command carrying any error-severity
 * validation item is answered with an unsuccessful result before anything is sent.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.RemoveGraphFromGraphColumnSaga;

public class RemoveGraphFromGraphColumnSaga : SagaBase, IHandleCommand<RemoveGraphFromGraphColumn>
{
    private readonly IHandleCommand<DeleteGraph> _deleteGraphHandler;
    private readonly IHandleCommand<RemoveGraph> _removeHandler;

    private readonly ILogger<RemoveGraphFromGraphColumnSaga> _logger;
    /// <summary>
    /// Allows one holder at a time, so overlapping HandleAsync calls on this instance wait for each
    /// other; it is released in the finally block on every exit path.
    /// </summary>
    private readonly SemaphoreSlim _commandHandler = new(1, 1);

    public RemoveGraphFromGraphColumnSaga(IHandleCommand<DeleteGraph> deleteGraphHandler, IHandleCommand<RemoveGraph> removeHandler, ICatchupSubscriptionHandler subscription, IMediator mediator, SagaSettings settings, IAggregatePositionRepository<RemoveGraphFromGraphColumnSaga> position,
        ILogger<RemoveGraphFromGraphColumnSaga> logger)
        : base(subscription, logger, mediator, settings)
    {
        _deleteGraphHandler = deleteGraphHandler;
        _removeHandler = removeHandler;
        _logger = logger;
        // Registers with the base saga, passing the position repository and projection settings
        // built from GraphAggregate and this saga type.
        Register(position, new ProjectionSettings(typeof(GraphAggregate), typeof(RemoveGraphFromGraphColumnSaga)));
    }

    public async Task<CommandResult> HandleAsync(RemoveGraphFromGraphColumn command)
    {
        try
        {
            await _commandHandler.WaitAsync().ConfigureAwait(false);
            _logger.LogTrace("Executing {@Command}", command);
            _logger.LogInformation("Deleting Graph {SourceId}", command.GraphId);
            if (command.ValidationResult.Any(item => item.Severity == ValidationErrorEnumeration.Error))
                return command.ToUnsuccessfulCommandResult(_logger);
            var removeResult = await _removeHandler.HandleAsync(new RemoveGraph
            {
                AggregateId = command.AggregateId,
                CorrelationId = command.CorrelationId,
                IgnoreConcurrency = true,
                GraphId = command.GraphId
            }).ConfigureAwait(false);
            // If the column step fails, the graph is left in place and the caller gets the
            // column's failure.
            if (!removeResult.IsSuccessful) return removeResult;
            var result = await _deleteGraphHandler.HandleAsync(new DeleteGraph
            {
                AggregateId = command.GraphId,
                CorrelationId = command.CorrelationId,
                IgnoreConcurrency = true,
                GraphColumnId = command.AggregateId
            }).ConfigureAwait(false);
            // On full success the caller gets the column step's result, not the delete result. If
            // the delete fails, its own result is returned even though the graph was already
            // removed from the column.
            return result.IsSuccessful ? removeResult : result;
        }
        finally
        {
            _commandHandler.Release();
        }
    }
}
