/*
 * Keeps a read model of available test cells in step with test cell aggregate events delivered by
 * a catch-up subscription. The constructor registers this builder's stored position and projection
 * settings with the base class, then binds one handler to each of eight event types. An added
 * event creates a record keyed by the aggregate id. Rename and tag events load that record, change
 * one field and upsert it. Removal, disassembly, deletion and experiment-start events delete it.
 * Every lookup scans the reader's whole collection for the record whose ResponseId equals the
 * event's AggregateId.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AvailableTestCells;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.AvailableTestCells
{
    public class AvailableTestCellsReadModelBuilder : CatchupReadModelBuilderBase
    {
        private readonly IReadModelReader<AvailableTestCell> _readModelReader;
        private readonly IReadModelWriter<AvailableTestCell> _readModelWriter;

        public AvailableTestCellsReadModelBuilder(ICatchupSubscriptionHandler subscription,
            ILogger<AvailableTestCellsReadModelBuilder> logger,
            IReadModelReader<AvailableTestCell> readModelReader,
            IReadModelWriter<AvailableTestCell> readModelWriter,
            IAggregatePositionRepository<AvailableTestCellsReadModelBuilder> position,
            IMediator mediator) : base(subscription, logger,
            mediator)
        {
            _readModelReader = readModelReader;
            _readModelWriter = readModelWriter;
            // Passes the position repository and a ProjectionSettings built from TestCellAggregate
            // and this builder's type to the base class.
            Register(position, new ProjectionSettings(typeof(TestCellAggregate), typeof(AvailableTestCellsReadModelBuilder)));

            subscription.RegisterEventHandler<TestCellAvailableExperimentRenamed>(HandleAsync);
            subscription.RegisterEventHandler<TestCellAvailableCellGroupRenamed>(HandleAsync);
            subscription.RegisterEventHandler<TestCellAsAvailableAdded>(HandleAsync);
            subscription.RegisterEventHandler<TestCellAsAvailableRemoved>(HandleAsync);
            subscription.RegisterEventHandler<TestCellTagChanged>(HandleAsync);
            subscription.RegisterEventHandler<TestCellDisassembled>(HandleAsync);
            subscription.RegisterEventHandler<TestCellDeleted>(HandleAsync);
            subscription.RegisterEventHandler<TestCellExperimentStarted>(HandleAsync);
        }

        private Task HandleAsync(TestCellAvailableExperimentRenamed @event)
        {
            // Single throws if no record, or more than one, has this ResponseId, so a rename for a
            // cell that was never added fails instead of being skipped.
            var cell = _readModelReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            cell.AvailableInExperimentName = @event.ExperimentName;
            return _readModelWriter.UpsertAsync(cell);
        }

        private Task HandleAsync(TestCellAvailableCellGroupRenamed @event)
        {
            var cell = _readModelReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            cell.AvailableInCellGroupName = @event.CellGroupName;
            return _readModelWriter.UpsertAsync(cell);
        }

        private Task HandleAsync(TestCellAsAvailableAdded @event)
        {
            // The aggregate id becomes the ResponseId, which is the key every other handler uses
            // to find this record; the event's tag, experiment, cell group, names and hash are
            // copied in as given.
            return _readModelWriter.UpsertAsync(new AvailableTestCell(@event.AggregateId, 0, @event.CellTag,
                @event.ExperimentId, @event.CellGroupId, @event.ExperimentName, @event.CellGroupName, @event.Hash));
        }

        private Task HandleAsync(TestCellAsAvailableRemoved @event)
        {
            // Single here requires exactly one matching record, so a removal for a cell already
            // removed throws.
            var cell = _readModelReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            return _readModelWriter.DeleteAsync(cell);
        }

        private Task HandleAsync(TestCellTagChanged @event)
        {
            // Unlike the rename handlers, this uses SingleOrDefault, so a tag change for a cell
            // that is not in the read model returns a completed task and writes nothing.
            var cell = _readModelReader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);
            if (cell is null)
            {
                return Task.CompletedTask;
            }

            cell.CellTag = @event.CellTag;

            return _readModelWriter.UpsertAsync(cell);
        }

        private Task HandleAsync(TestCellDisassembled @event)
        {
            // An absent record is tolerated here, as in the deletion handler below, so a cell that
            // is no longer listed produces no write.
            var cell = _readModelReader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);
            if (cell is not null)
            {
                return _readModelWriter.DeleteAsync(cell);
            }

            return Task.CompletedTask;
        }

        private Task HandleAsync(TestCellDeleted @event)
        {
            var cell = _readModelReader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);
            if (cell is not null)
            {
                return _readModelWriter.DeleteAsync(cell);
            }

            return Task.CompletedTask;
        }

        private Task HandleAsync(TestCellExperimentStarted @event)
        {
            // Starting an experiment deletes the record, but Single requires it to exist, so this
            // event for an unlisted cell throws.
            var cell = _readModelReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            return _readModelWriter.DeleteAsync(cell);
        }

    }
}
