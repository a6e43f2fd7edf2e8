/*
 * Runs a two-step workflow: copy one graph column to a new id, then add that new column to a
 * script once the copy reports it is finished. The command handler stores a pending entity keyed
 * by the command's correlation id, holding the script id (command.AggregateId) and the destination
 * column id. It then sends DuplicateGraphColumn with that same correlation id. The
 * DuplicateGraphColumnFinished handler looks the entity up by the event's correlation id, sends
 * AddGraphColumn to the stored script, and deletes the entity once that succeeds.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateGraphColumns;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using MediatR;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.AddGraphColumnToScripts;

public class AddGraphColumnToScriptSaga : SagaBase, IHandleCommand<AddGraphColumnToScript>
{
    readonly ILogger<AddGraphColumnToScriptSaga> _logger;
    readonly IHandleCommand<DuplicateGraphColumn> _duplicateGraphColumns;
    readonly IHandleCommand<AddGraphColumn> _addGraphColumn;
    readonly IReadModelReader<AddGraphColumnToScriptSagaEntity> _entityReader;
    readonly IReadModelWriter<AddGraphColumnToScriptSagaEntity> _entityWriter;

    /// <summary>
    /// Lets one AddGraphColumnToScript command run at a time; the event handler does not take it.
    /// </summary>
    readonly SemaphoreSlim _commandHandler = new(1, 1);

    public AddGraphColumnToScriptSaga([InstantHandle] ICatchupSubscriptionHandler subscription, [InstantHandle] ILogger<AddGraphColumnToScriptSaga> logger, [InstantHandle] IMediator mediator, [InstantHandle] IAggregatePositionRepository<AddGraphColumnToScriptSaga> position, [InstantHandle] IHandleCommand<DuplicateGraphColumn> duplicateGraphColumns, [InstantHandle] IHandleCommand<AddGraphColumn> addGraphColumn, [InstantHandle] IReadModelReader<AddGraphColumnToScriptSagaEntity> entityReader, [InstantHandle] IReadModelWriter<AddGraphColumnToScriptSagaEntity> entityWriter, SagaSettings settings) : base(subscription, logger, mediator, settings)
    {
        _logger = logger;
        _duplicateGraphColumns = duplicateGraphColumns;
        _addGraphColumn = addGraphColumn;
        _entityReader = entityReader;
        _entityWriter = entityWriter;
        // Sets up position tracking through the position repository, with projection settings
        // naming GraphColumnAggregate and this saga.
        Register<AddGraphColumnToScriptSaga>(position, new ProjectionSettings(typeof(GraphColumnAggregate), typeof(AddGraphColumnToScriptSaga)));
        // Binds the finished event to the private HandleAsync overload, chosen by its parameter
        // type.
        subscription.RegisterEventHandler<DuplicateGraphColumnFinished>(HandleAsync);
    }

    public async Task<CommandResult> HandleAsync(AddGraphColumnToScript command)
    {
        try
        {
            await _commandHandler.WaitAsync().ConfigureAwait(false);

            _logger.LogTrace("Executing {@Command}", command);

            // Only entries with Error severity reject the command; warnings pass through, and
            // nothing is stored or sent on rejection.
            if (command.ValidationResult.Any(item => item.Severity == ValidationErrorEnumeration.Error))
            {
                return command.ToUnsuccessfulCommandResult(_logger);
            }

            // Written before the duplicate is requested so the entity already exists when the
            // finished event arrives. Version 0, ResponseId = correlation id. Upsert means a
            // repeated correlation id replaces the earlier entry.
            await _entityWriter.UpsertAsync(new AddGraphColumnToScriptSagaEntity(command.CorrelationId, 0, command.AggregateId, command.DestinationGraphColumnId)).ConfigureAwait(false);

            // The source column is the aggregate being duplicated. IsValidated skips re-validation
            // of this internal command, and the destination id becomes the copy's id.
            var result = await _duplicateGraphColumns.HandleAsync(new DuplicateGraphColumn
            {
                AggregateId = command.SourceGraphColumnId,
                CorrelationId = command.CorrelationId,
                IgnoreConcurrency = true,
                IsValidated = true,
                DuplicateGraphColumnId = command.DestinationGraphColumnId
            }).ConfigureAwait(false);

            // The failed duplicate result goes to the caller unchanged.
            if (!result.IsSuccessful)
            {
                return result;
            }

            // Success reports the script's id, not the new column's id; the column is added to the
            // script later, by the event handler.
            return new CommandResult
            {
                AggregateId = command.AggregateId,
                IsSuccessful = true
            };
        }
        finally
        {
            _commandHandler.Release();
        }
    }

    async Task HandleAsync(DuplicateGraphColumnFinished @event)
    {
        // During a restore (event replay) the saga sends no commands, so replayed events do not
        // add the column again.
        if (RestoreRunning)
        {
            return;
        }

        // Matches on correlation id. There is no match for duplications that no
        // AddGraphColumnToScript started, and SingleOrDefault throws if two entities share that
        // id.
        var entity = _entityReader.Get().SingleOrDefault(item => item.ResponseId == @event.CorrelationId);

        if (entity is null)
        {
            return;
        }

        // Adds the duplicated column to the stored script and carries the original correlation id
        // forward.
        var addResult = await _addGraphColumn.HandleAsync(new AddGraphColumn
        {
            AggregateId = entity.ScriptId,
            IgnoreConcurrency = true,
            CorrelationId = entity.ResponseId,
            GraphColumnId = entity.GraphColumnId
        }).ConfigureAwait(false);

        // On failure the pending entity is left in place.
        if (!addResult.IsSuccessful)
        {
            return;
        }

        // Removing the entity marks the workflow complete for this correlation id.
        await _entityWriter.DeleteAsync(entity).ConfigureAwait(false);
    }
}
