/*
 * Duplicates a graph aggregate under a new id and attaches it to a given graph column. HandleAsync
 * runs one command at a time behind a one-slot semaphore, stops on Error-severity validation
 * results, and builds rewrite rules per event type that stamp the correlation id, set the target
 * column and give every copied series a fresh id. The repository copies the aggregate with those
 * rules; on failure its exceptions become the command's validation results and an unsuccessful
 * result is returned, otherwise a DuplicateGraphFinish command for the new graph is handled and
 * its result returned.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Events;
using MediatR;
using Microsoft.Extensions.Logging;
using SollaRix.Server.Contract;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateGraphs
{
    public class DuplicateGraphSaga : SagaBase, IHandleCommand<DuplicateGraph>
    {
        private readonly ILogger<DuplicateGraphSaga> _logger;
        private readonly IAggregateRepository _repository;
        /// <summary>
        /// One-slot semaphore that serialises DuplicateGraph commands in this saga instance; it is
        /// released in the finally block.
        /// </summary>
        private readonly SemaphoreSlim _commandHandler = new(1, 1);
        private readonly IHandleCommand<DuplicateGraphFinish> _duplicateFinishHandler;

        public DuplicateGraphSaga(ICatchupSubscriptionHandler subscription,
                                  ILogger<DuplicateGraphSaga> logger,
                                  IMediator mediator,
                                  IAggregateRepository repository,
                                  IHandleCommand<DuplicateGraphFinish> duplicateFinishHandler,
                                  IAggregatePositionRepository<DuplicateGraphSaga> position,
                                  SagaSettings settings) : base(subscription, logger, mediator, settings)
        {
            _logger = logger;
            _repository = repository;
            _duplicateFinishHandler = duplicateFinishHandler;
            // Registers the stored position with the base class under settings naming
            // GraphAggregate and this saga type.
            Register<DuplicateGraphSaga>(position,
                                         new ProjectionSettings(typeof(GraphAggregate),
                                                                typeof(DuplicateGraphSaga)));
        }

        public async Task<CommandResult> HandleAsync(DuplicateGraph command)
        {
            try
            {
                await _commandHandler.WaitAsync().ConfigureAwait(false);
                _logger.LogTrace("Executing {@Command}", command);
                _logger.LogInformation("Duplicating Graph {SourceId} to {DestinationId}",
                                       command.AggregateId,
                                       command.DuplicateGraphId);

                if (command.ValidationResult.Any(item => item.Severity == ValidationErrorEnumeration.Error))
                {
                    return command.ToUnsuccessfulCommandResult(_logger);
                }

                // Maps each source series id to its new id; it is local to this command, so every
                // duplication mints its own ids. Example: SeriesCreated with id A adds A to B and
                // is rewritten to B, and a later SeriesDeleted or MeasurementToSeriesAssigned for
                // A is then rewritten to B.
                Dictionary<Guid, Guid> seriesIdMapper = new();
                Dictionary<Type, Func<IAggregateEvent, IAggregateEvent>> graphRules = new()
                {
                    {
                        typeof(IAggregateEvent), aggregateEvent =>
                        {
                            // Entry keyed by the base event interface: stamps the command's
                            // correlation id on the event.
                            aggregateEvent.CorrelationId = command.CorrelationId; return aggregateEvent;
                        }
                    },
                    {
                        typeof(GraphCreated), @event =>
                        {
                            var graphCreatedEvent = (GraphCreated)@event;
                            // Places the copied graph in the command's GraphColumnId rather than
                            // the source's column.
                            graphCreatedEvent.GraphColumnId = command.GraphColumnId;
                            return graphCreatedEvent;
                        }
                    },
                    {
                        typeof(SeriesCreated), @event =>
                        {
                            var seriesCreatedEvent = (SeriesCreated)@event;
                            // Add throws if the same source series id is created twice among the
                            // copied events.
                            seriesIdMapper.Add(seriesCreatedEvent.SeriesId, Guid.NewGuid());
                            seriesCreatedEvent.SeriesId = seriesIdMapper[seriesCreatedEvent.SeriesId];
                            return seriesCreatedEvent;
                        }
                    },
                    {
                        typeof(SeriesDeleted), @event =>
                        {
                            var seriesDeletedEvent = (SeriesDeleted)@event;
                            // The indexer throws KeyNotFoundException when a series event names an
                            // id with no earlier SeriesCreated, so these rules rely on events
                            // arriving in stream order.
                            seriesDeletedEvent.SeriesId = seriesIdMapper[seriesDeletedEvent.SeriesId];
                            return seriesDeletedEvent;
                        }
                    },
                    {
                        typeof(SeriesDefinitionCompleted), @event =>
                        {
                            var seriesDefinitionCompletedEvent = (SeriesDefinitionCompleted)@event;
                            seriesDefinitionCompletedEvent.SeriesId =
                                seriesIdMapper[seriesDefinitionCompletedEvent.SeriesId];
                            return seriesDefinitionCompletedEvent;
                        }
                    },
                    {
                        typeof(MeasurementToSeriesAssigned), @event =>
                        {
                            var measurementAssignedEvent = (MeasurementToSeriesAssigned)@event;
                            measurementAssignedEvent.SeriesId =
                                seriesIdMapper[measurementAssignedEvent.SeriesId];
                            return measurementAssignedEvent;
                        }
                    },
                    {
                        typeof(DuplicateGraphFinished), _ => new NullEvent()
                    }
                };
                // The command's AggregateId is the source graph; DuplicateGraphId becomes the
                // copy's id.
                var graphCopyResult
                    = await _repository.CopyAsync<GraphAggregate>(command.AggregateId,
                                                                  command.DuplicateGraphId,
                                                                  graphRules).ConfigureAwait(false);

                // Unlike the column saga, a failed copy does not throw: each exception becomes a
                // validation result, and the unsuccessful result carries DuplicateGraphId.
                if (!graphCopyResult.IsSuccessful)
                {
                    command.ValidationResult = graphCopyResult.Exceptions.Select(item => item.ToValidationFailure().ToValidationResult()).ToList();
                    return command.ToUnsuccessfulCommandResult(Logger, command.DuplicateGraphId);
                }

                // Finishes the new graph with the same correlation id and target column, ignoring
                // concurrency.
                return await _duplicateFinishHandler.HandleAsync(new DuplicateGraphFinish
                {
                    AggregateId = command.DuplicateGraphId,
                    CorrelationId = command.CorrelationId,
                    IgnoreConcurrency = true,
                    GraphColumnId = command.GraphColumnId
                }).ConfigureAwait(false);
            }
            finally
            {
                _commandHandler.Release();
            }
        }
    }
}
