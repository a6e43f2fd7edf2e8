/*
 * Duplicates a graph column by copying its aggregate to a new id through the repository, with
 * rewrite rules per event type, then finishing the duplicate with a separate command. HandleAsync
 * runs commands one at a time behind a one-slot semaphore, returns early when validation recorded
 * an error, and otherwise calls CopyGraphColumnAsync. That method throws when the copy fails and
 * otherwise hands the new id to the DuplicateGraphColumnFinish handler, whose result becomes the
 * command's result.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Events;
using MediatR;
using Microsoft.Extensions.Logging;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateGraphColumns
{
    public class DuplicateGraphColumnSaga : SagaBase, IHandleCommand<DuplicateGraphColumn>
    {
        private readonly ILogger<DuplicateGraphColumnSaga> _logger;
        private readonly IAggregateRepository _repository;
        /// <summary>
        /// One-slot semaphore: at most one DuplicateGraphColumn command, including its copy and
        /// finish steps, runs at a time in this saga instance.
        /// </summary>
        private readonly SemaphoreSlim _commandHandler = new(1, 1);
        private readonly IHandleCommand<DuplicateGraphColumnFinish> _duplicateFinishHandler;

        public DuplicateGraphColumnSaga(ICatchupSubscriptionHandler subscription,
                                        ILogger<DuplicateGraphColumnSaga> logger,
                                        IMediator mediator,
                                        IAggregateRepository repository,
                                        IAggregatePositionRepository<DuplicateGraphColumnSaga> position,
                                        IHandleCommand<DuplicateGraphColumnFinish> duplicateFinishHandler,
                                        SagaSettings settings) : base(subscription, logger, mediator, settings)
        {
            _logger = logger;
            _repository = repository;
            _duplicateFinishHandler = duplicateFinishHandler;

            // Registers the saga's stored position with the base class, under projection settings
            // that name GraphAggregate and this saga type.
            Register<DuplicateGraphColumnSaga>(position,
                                               new ProjectionSettings(typeof(GraphAggregate),
                                                                      typeof(DuplicateGraphColumnSaga)));
        }

        public async Task<CommandResult> HandleAsync(DuplicateGraphColumn command)
        {
            try
            {
                // The wait sits inside try, so the finally releases the slot on the early
                // validation return and when the copy throws.
                await _commandHandler.WaitAsync().ConfigureAwait(false);
                _logger.LogTrace("Executing {@Command}", command);
                _logger.LogInformation("Duplicating GraphColumn {SourceId} to {DestinationId}",
                                       command.AggregateId,
                                       command.DuplicateGraphColumnId);

                // Any Error-severity entry stops the command before anything is copied; entries of
                // other severities let it proceed.
                if (command.ValidationResult.Any(item => item.Severity == ValidationErrorEnumeration.Error))
                {
                    return command.ToUnsuccessfulCommandResult(_logger);
                }

                // The command's AggregateId is the source column; DuplicateGraphColumnId becomes
                // the id of the copy.
                return await CopyGraphColumnAsync(correlationId: command.CorrelationId,
                                                  sourceGraphColumnId: command.AggregateId,
                                                  duplicateGraphColumnId: command.DuplicateGraphColumnId).ConfigureAwait(false);

            }
            finally
            {
                _commandHandler.Release();
            }
        }

        /// <summary>
        /// Copies the source column aggregate to the new id using the rules below, then runs the
        /// finish command and returns that handler's result.
        /// </summary>
        private async Task<CommandResult> CopyGraphColumnAsync(Guid correlationId, Guid sourceGraphColumnId, Guid duplicateGraphColumnId)
        {
            //Copy GraphColumn
            var graphColumnRules
                = new Dictionary<Type,
                    Func<IAggregateEvent, IAggregateEvent>>
                {
                    {
                        typeof(IAggregateEvent), aggregateEvent =>
                        {
                            // Entry keyed by the base event interface: stamps the command's
                            // correlation id onto the event.
                            aggregateEvent.CorrelationId = correlationId;
                            return aggregateEvent;
                        }
                    },
                    {
                        typeof(GraphColumnCreated), aggregateEvent =>
                        {
                            var @event = (GraphColumnCreated)aggregateEvent;
                            // The copy is never marked as the default column, and it records which
                            // column it was copied from.
                            @event.IsDefaultGraphColumn = false;
                            @event.SourceGraphColumnId = sourceGraphColumnId;
                            return @event;
                        }
                    },
                    {
                        typeof(DuplicateGraphColumnFinished), _ => new NullEvent() },
                    {
                        typeof(GraphAdded), _ => new NullEvent()
                    },
                    {
                        typeof(GraphRemoved), _ => new NullEvent()
                    },
                    {
                        typeof(GraphPositionInListChanged), _ => new NullEvent()
                    }
                };
            // By the rules above, DuplicateGraphColumnFinished, GraphAdded, GraphRemoved and
            // GraphPositionInListChanged events are each replaced by a NullEvent, so none of them
            // is handed to the copy as it stands.
            var copyGraphColumnResult
                = await _repository.CopyAsync<GraphColumnAggregate>(sourceGraphColumnId,
                                                                    duplicateGraphColumnId,
                                                                    graphColumnRules).ConfigureAwait(false);
            // A failed copy throws an exception built from the result with the aggregate name and
            // both ids, instead of returning an unsuccessful result; the finish step then does not
            // run.
            if (!copyGraphColumnResult.IsSuccessful)
            {
                throw copyGraphColumnResult.ToCopyAsyncException(nameof(GraphColumnAggregate),
                                                                 sourceGraphColumnId,
                                                                 duplicateGraphColumnId);
            }

            // Finishes on the new aggregate id with IgnoreConcurrency set and the same correlation
            // id.
            return await _duplicateFinishHandler.HandleAsync(new DuplicateGraphColumnFinish
            {
                AggregateId = duplicateGraphColumnId,
                IgnoreConcurrency = true,
                CorrelationId = correlationId
            }).ConfigureAwait(false);
        }
    }
}
