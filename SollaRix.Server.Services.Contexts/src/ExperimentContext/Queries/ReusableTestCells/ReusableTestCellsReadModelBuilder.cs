/*
 * Keeps the reusable-test-cell read model in step with test cell aggregate events from a catch-up
 * subscription. The constructor registers the position repository and projection settings with the
 * base class, then subscribes one handler per event type. Starting an experiment writes a whole
 * new record. Stopping it sets the finish time and clears the current assignment. Disassembly and
 * deletion remove the record. Every other handler loads the record by aggregate id, changes a few
 * fields along with VersionNumber, and upserts it. Handlers that use Single throw unless exactly
 * one record exists, while those that use SingleOrDefault silently skip a missing record.
 */
using System.Linq;
using System.Threading.Tasks;

using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ReusableTestCells;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.ReusableTestCells
{
    public class ReusableTestCellsReadModelBuilder
        : CatchupReadModelBuilderBase
    {
        /// <summary>
        /// Records are always looked up through this reader and written back through the writer, so
        /// each update is a read-modify-upsert of one record.
        /// </summary>
        private readonly IReadModelReader<ReusableTestCell> _reusableTestCellReader;
        private readonly IReadModelWriter<ReusableTestCell> _reusableTestCellsWriter;

        public ReusableTestCellsReadModelBuilder(
            ICatchupSubscriptionHandler subscription,
            ILogger<ReusableTestCellsReadModelBuilder> logger,
            IReadModelReader<ReusableTestCell> reusableTestCellReader,
            IReadModelWriter<ReusableTestCell> reusableTestCellsWriter,
            IAggregatePositionRepository<ReusableTestCellsReadModelBuilder> position,
            IMediator mediator)
            : base(subscription, logger, mediator)
        {
            _reusableTestCellReader = reusableTestCellReader;
            _reusableTestCellsWriter = reusableTestCellsWriter;

            Register(position, new ProjectionSettings(
                typeof(TestCellAggregate),
                typeof(ReusableTestCellsReadModelBuilder)));


            // Each registration binds to the HandleAsync overload whose parameter type matches the
            // generic event type, so each event type has exactly one handler.
            subscription.RegisterEventHandler<TestCellExperimentStarted>(HandleAsync);
            subscription.RegisterEventHandler<TestCellExperimentStopped>(HandleAsync);

            subscription.RegisterEventHandler<TestCellStateChanged>(HandleAsync);

            subscription.RegisterEventHandler<TestCellDisassembled>(HandleAsync);
            subscription.RegisterEventHandler<TestCellDeleted>(HandleAsync);

            subscription.RegisterEventHandler<TestCellInserted>(HandleAsync);
            subscription.RegisterEventHandler<TestCellRemoved>(HandleAsync);

            subscription.RegisterEventHandler<ReusableTestCellToCellGroupAdded>(HandleAsync);
            subscription.RegisterEventHandler<TestCellFromCellGroupRemoved>(HandleAsync);
        }

        /// <summary>
        /// Builds the record from scratch out of the event, so any earlier record for this cell is
        /// overwritten. The state is set to Running and the inserted state to Removed. The finish
        /// time is MinValue, which keeps the cell out of the unassigned-and-finished branch of the
        /// cell-group query while its experiment runs.
        /// </summary>
        private Task HandleAsync(TestCellExperimentStarted @event)
        {
            return _reusableTestCellsWriter.UpsertAsync(new ReusableTestCell(
                @event.AggregateId,
                @event.VersionNumber,
                @event.CellTag,
                @event.ExperimentId,
                @event.CellGroupId,
                @event.ExperimentName,
                @event.CellGroupName,
                @event.Electrode1Weight,
                @event.Electrode2Weight,
                @event.ElectrolyteVolume,
                @event.Electrode1Material,
                @event.Electrode2Material,
                @event.ElectrolyteMaterial,
                @event.InsulationSleeveMaterial,
                @event.LowerPlungerMaterial,
                @event.SealingRingMaterial,
                @event.UpperPlungerMaterial,
                @event.Capabilities,
                System.DateTimeOffset.MinValue,
                TestCellStateEnum.Running,
                InsertedStateEnum.Removed,
                @event.ExperimentId,
                @event.CellGroupId,
                @event.Hash));
        }

        private Task HandleAsync(TestCellExperimentStopped @event)
        {
            // Single throws if no record exists, so a stop must follow a start for the same
            // aggregate.
            ReusableTestCell response = _reusableTestCellReader
                .Get()
                .Single(item => item.ResponseId == @event.AggregateId);

            response.VersionNumber = @event.VersionNumber;
            // The event's creation time becomes the finish time. Together with the cleared ids,
            // this makes the cell match the unassigned branch of the cell-group filter.
            response.ExperimentFinishedTime = @event.Created;
            response.CurrentExperimentId = System.Guid.Empty;
            response.CurrentCellGroupId = System.Guid.Empty;

            return _reusableTestCellsWriter.UpsertAsync(response);
        }

        private Task HandleAsync(TestCellStateChanged @event)
        {
            // State changes for cells that have no record yet, because they never started an
            // experiment, are ignored.
            ReusableTestCell response = _reusableTestCellReader
                .Get()
                .SingleOrDefault(item => item.ResponseId ==
                                         @event.AggregateId);

            if (response == null)
            {
                return Task.CompletedTask;
            }

            response.VersionNumber = @event.VersionNumber;
            response.TestCellStateEnum = @event.TestCellStateEnum;

            return _reusableTestCellsWriter.UpsertAsync(response);
        }

        private Task HandleAsync(TestCellDisassembled @event)
        {
            // Unlike deletion, disassembly requires the record to exist and throws otherwise.
            ReusableTestCell response = _reusableTestCellReader
                .Get()
                .Single(item =>
                    item.ResponseId == @event.AggregateId);

            return _reusableTestCellsWriter.DeleteAsync(response);
        }

        private Task HandleAsync(TestCellDeleted @event)
        {
            // A deleted cell may never have entered this model, so a missing record is tolerated.
            ReusableTestCell response = _reusableTestCellReader
                .Get()
                .SingleOrDefault(item => item.ResponseId ==
                                         @event.AggregateId);
            if (response != null)
            {
                return _reusableTestCellsWriter.DeleteAsync(response);
            }
            return Task.CompletedTask;
        }

        private Task HandleAsync(TestCellInserted @event)
        {
            // Insertion only copies the event's InsertedStateEnum and version, and skips cells
            // without a record.
            ReusableTestCell response = _reusableTestCellReader
                .Get()
                .SingleOrDefault(item => item.ResponseId ==
                                         @event.AggregateId);

            if (response == null)
            {
                return Task.CompletedTask;
            }

            response.VersionNumber = @event.VersionNumber;
            response.InsertedStateEnum = @event.InsertedStateEnum;

            return _reusableTestCellsWriter.UpsertAsync(response);
        }

        private Task HandleAsync(TestCellRemoved @event)
        {
            // Mirrors the insertion handler: it copies InsertedStateEnum from the event rather
            // than assuming a fixed value.
            ReusableTestCell response = _reusableTestCellReader
                .Get()
                .SingleOrDefault(item => item.ResponseId ==
                                         @event.AggregateId);

            if (response == null)
            {
                return Task.CompletedTask;
            }

            response.VersionNumber = @event.VersionNumber;
            response.InsertedStateEnum = @event.InsertedStateEnum;

            return _reusableTestCellsWriter.UpsertAsync(response);
        }

        private Task HandleAsync(ReusableTestCellToCellGroupAdded @event)
        {
            // Single throws if the cell has no record, so a reusable cell must have gone through
            // an experiment start first. Setting both ids makes the cell match the first branch of
            // the query filter for that experiment and group.
            ReusableTestCell response = _reusableTestCellReader
                .Get()
                .Single(item => item.ResponseId ==
                                @event.AggregateId);

            response.VersionNumber = @event.VersionNumber;
            response.CurrentExperimentId = @event.ExperimentId;
            response.CurrentCellGroupId = @event.CellGroupId;

            return _reusableTestCellsWriter.UpsertAsync(response);
        }

        private Task HandleAsync(TestCellFromCellGroupRemoved @event)
        {
            ReusableTestCell response = _reusableTestCellReader
                .Get()
                .SingleOrDefault(item => item.ResponseId ==
                                         @event.AggregateId);

            if (response == null)
            {
                return Task.CompletedTask;
            }

            // Only the assignment is cleared and ExperimentFinishedTime is left as is. The cell
            // shows up again as available only if a finish time was recorded earlier; if it is
            // still MinValue, no cell-group query will list it.
            response.VersionNumber = @event.VersionNumber;
            response.CurrentExperimentId = System.Guid.Empty;
            response.CurrentCellGroupId = System.Guid.Empty;

            return _reusableTestCellsWriter.UpsertAsync(response);
        }
    }
}
