/*
 * Builds a history read model for each cell build, a list of dated text entries, from events of
 * both the test cell and cell build aggregates. The constructor registers the projection over both
 * aggregate types and binds five handlers. Creation starts a new history, three later events
 * append one entry each to an existing history, and deletion removes the record. AddHistoryEvent
 * turns an event into its text and timestamp, and each handler upserts the whole record after
 * appending.
 */
using System.Collections.Generic;
using System.Linq;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsBuildHistory;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsBuildHistory.Components;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Events.CellBuild;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;
using MediatR;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.CellsBuildHistory
{
    public class CellBuildHistoryReadModelBuilder : CatchupReadModelBuilderBase
    {
        private readonly IReadModelReader<CellBuildHistory> _reader;
        private readonly IReadModelWriter<CellBuildHistory> _writer;

        public CellBuildHistoryReadModelBuilder(ICatchupSubscriptionHandler subscription, 
                                                ILogger<CellBuildHistoryReadModelBuilder> logger,
                                                IAggregatePositionRepository<CellBuildHistoryReadModelBuilder> position,
                                                IReadModelReader<CellBuildHistory> reader,
                                                IReadModelWriter<CellBuildHistory> writer,
                                                IMediator mediator) : base(subscription, logger, mediator)
        {
            _reader = reader;
            _writer = writer;
            Register(position, new ProjectionSettings(new List<System.Type>()
            {
                typeof(TestCellAggregate),
                typeof(CellBuildAggregate)
            }, typeof(CellBuildHistoryReadModelBuilder)));
            // CellBuildCreated must be projected before the other four events for the same build,
            // because their handlers look the record up with Single and throw when it is missing.
            subscription.RegisterEventHandler<CellBuildCreated>(HandleAsync);
            subscription.RegisterEventHandler<CellBuildExperimentStarted>(HandleAsync);
            subscription.RegisterEventHandler<TestCellExperimentStopped>(HandleAsync);
            subscription.RegisterEventHandler<CellBuildDisassembled>(HandleAsync);
            subscription.RegisterEventHandler<CellBuildDeleted>(HandleAsync);

        }

        private Task HandleAsync(CellBuildCreated @event)
        {
            // Created with the cell build's aggregate id, which the later cell build handlers
            // match against ResponseId.
            var response = new CellBuildHistory(@event.AggregateId, @event.VersionNumber);
            AddHistoryEvent(response, @event);
            return _writer.UpsertAsync(response);
        }

        private Task HandleAsync(CellBuildExperimentStarted @event)
        {
            var response = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
            AddHistoryEvent(response, @event);
            return _writer.UpsertAsync(response);
        }

        private Task HandleAsync(TestCellExperimentStopped @event)
        {
            // This event comes from the test cell aggregate, so the history is matched by the
            // event's CellBuildId rather than its AggregateId.
            var response = _reader.Get().Single(item => item.ResponseId == @event.CellBuildId);
            AddHistoryEvent(response, @event);
            return _writer.UpsertAsync(response);
        }

        private Task HandleAsync(CellBuildDisassembled @event)
        {
            var response = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
            AddHistoryEvent(response, @event);
            return _writer.UpsertAsync(response);
        }

        private Task HandleAsync(CellBuildDeleted @event)
        {
            // Deletion removes the whole history with all its entries instead of appending a line.
            var response = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
            return _writer.DeleteAsync(response);
        }

        /// <summary>
        /// Entries take event.Created as their date and a fixed text per event type; only the
        /// started entry adds event data, the experiment and cell group names, for example "Cell
        /// started in Exp1, Group A".
        /// </summary>
        private void AddHistoryEvent(CellBuildHistory cellBuildHistory, IAggregateEvent @event)
        {
            var eventText = string.Empty;
            switch (@event)
            {
                case CellBuildCreated:
                    eventText = "Cell assembled";
                    break;
                case CellBuildExperimentStarted startedEvent:
                    eventText = $"Cell started in {startedEvent.ExperimentName}, {startedEvent.CellGroupName}";
                    break;
                case TestCellExperimentStopped:
                    eventText = "Experiment finished";
                    break;
                case CellBuildDisassembled:
                    eventText = "Cell disassembled";
                    break;
                // Any other event type returns before anything is added, so the history is left
                // unchanged.
                default:
                    return;
            }
            
            // Entries are appended in the order the events are handled; nothing here sorts them by
            // Date.
            cellBuildHistory.Events.Add(new CellBuildHistoryComponent
            {
                Date = @event.Created,
                EventData = eventText
            });
        }
    }
}
