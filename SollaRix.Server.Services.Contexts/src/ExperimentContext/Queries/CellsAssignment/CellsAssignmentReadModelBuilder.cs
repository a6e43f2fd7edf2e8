/*
 * Keeps a per-cell CellAssignment read model in step with experiment definition events and pushes
 * assignment changes to clients. The constructor registers the projection and binds six event
 * handlers on the catch-up subscription. Each handler creates or loads the row for the affected
 * experiment cell and writes it back. It then calls the shared version sweep, so every row of that
 * experiment carries the event's version number. Only assignment and assignment removal also send
 * a SignalR notification, and they send it after both writes finish.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsAssignment;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.CellsAssignment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssignment;
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using INotification = SollaRix.Server.Contract.Notification.SignalR.INotification;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.CellsAssignment
{
    public class CellsAssignmentReadModelBuilder : CatchupReadModelBuilderBase
    {
        private readonly IReadModelReader<CellAssignment> _reader;
        private readonly IReadModelWriter<CellAssignment> _writer;
        private readonly INotification _context;

        public CellsAssignmentReadModelBuilder(ILogger<CellsAssignmentReadModelBuilder> logger,
                                               IReadModelReader<CellAssignment> reader,
                                               IReadModelWriter<CellAssignment> writer,
                                               ICatchupSubscriptionHandler subscription,
                                               IAggregatePositionRepository<CellsAssignmentReadModelBuilder> position,
                                               INotification context,
                                               IMediator mediator) : base(subscription, logger, mediator)
        {
            _reader = reader;
            _writer = writer;
            _context = context;
            Register(position, new ProjectionSettings(typeof(ExperimentDefinitionAggregate), typeof(CellsAssignmentReadModelBuilder)));
            // The callback receives an event as x, and the predicate limits
            // WriteVersionNumberAsync to rows whose ExperimentId equals x.AggregateId, so only
            // that experiment's cells are passed to it.
            subscription.NotProcessedCallback = x => WriteVersionNumberAsync(x, _reader, _writer, item => item.ExperimentId == x.AggregateId);
            
            // Each registration picks the HandleAsync overload by its event type parameter; every
            // handler except the CellAdded one expects the cell's row to exist already.
            subscription.RegisterEventHandler<CellAdded>(HandleAsync);
            subscription.RegisterEventHandler<CellDeleted>(HandleAsync);
            subscription.RegisterEventHandler<ExperimentTestCellToCellGroupAdded>(HandleAsync);
            subscription.RegisterEventHandler<ExperimentTestCellFromCellGroupRemoved>(HandleAsync);
            subscription.RegisterEventHandler<CellAssigned>(HandleAsync);
            subscription.RegisterEventHandler<CellAssignmentRemoved>(HandleAsync);
        }

        private async Task HandleAsync(CellAssigned @event)
        {
            // Single throws if no row or more than one row has this ResponseId, so a CellAssigned
            // for a cell whose CellAdded was never projected stops here before anything is written
            // or sent.
            var cell = _reader.Get().Single(item => item.ResponseId == @event.ExperimentCellId);
            cell.VersionNumber = @event.VersionNumber;
            cell.ChannelId = @event.ChannelId;
            cell.DeviceId = @event.DeviceId;
            cell.IsAssigned = true;
            await _writer.UpsertAsync(cell).ConfigureAwait(false);

            // The sweep runs after the single-cell upsert and brings the other cells of the
            // experiment level with it: cells A and B at version 4 with A assigned at version 5
            // leaves both at 5.
            await HandleAsync(@event.AggregateId, @event.VersionNumber).ConfigureAwait(false);
            // CellTag comes from the stored row rather than the event; IsAssignable is always
            // false for an assigned cell, while AutoAssigned and HasPatButton pass through from
            // the event.
            await _context.NotifyAsync(new CellAssignedMessage
            {
                ExperimentId = @event.AggregateId,
                CellGroupId = @event.CellGroupId,
                ChannelId = @event.ChannelId,
                ExperimentCellId = @event.ExperimentCellId,
                CellTag = cell.CellTag,
                VersionNumber = @event.VersionNumber,
                IsAssignable = false,
                AutoAssigned = @event.AutoAssigned,
                HasPatButton = @event.HasPatButton
            }).ConfigureAwait(false);
        }

        private async Task HandleAsync(CellAssignmentRemoved @event)
        {
            var cell = _reader.Get().Single(item => item.ResponseId == @event.ExperimentCellId);
            cell.VersionNumber = @event.VersionNumber;
            // Guid.Empty for channel and device together with IsAssigned false is how a row
            // records that no assignment exists.
            cell.ChannelId = Guid.Empty;
            cell.DeviceId = Guid.Empty;
            cell.IsAssigned = false;
            await _writer.UpsertAsync(cell).ConfigureAwait(false);
            
            await HandleAsync(@event.AggregateId, @event.VersionNumber).ConfigureAwait(false);
            // ChannelId here comes from the event, so clients still learn which channel was
            // released even though the row's ChannelId was just cleared; a cell that had been
            // auto-assigned is reported as not assignable.
            await _context.NotifyAsync(new CellAssignmentRemovedMessage
            {
                ExperimentId = @event.AggregateId,
                CellGroupId = @event.CellGroupId,
                ChannelId = @event.ChannelId,
                ExperimentCellId = @event.ExperimentCellId,
                CellTag = cell.CellTag,
                VersionNumber = @event.VersionNumber,
                IsAssignable = !@event.WasAutoAssigned
            }).ConfigureAwait(false);
        }
        
        private async Task HandleAsync(CellAdded @event)
        {
            // The new row takes its ids and version from the event; the other handlers later find
            // it by ResponseId equal to ExperimentCellId, so that key must match what this
            // constructor stores.
            var cell = new CellAssignment(@event.ExperimentCellId, @event.VersionNumber, @event.AggregateId,
                                          @event.CellGroupId)
            {
                CellTag = @event.CellTag
            };
            await _writer.UpsertAsync(cell).ConfigureAwait(false);

            await HandleAsync(@event.AggregateId, @event.VersionNumber).ConfigureAwait(false);
        }

        private async Task HandleAsync(ExperimentTestCellToCellGroupAdded @event)
        {
            var cell = _reader.Get().Single(item => item.ResponseId == @event.ExperimentCellId);
            cell.VersionNumber = @event.VersionNumber;
            // Adding a test cell to a group only sets the tag and PAT button flag on the existing
            // row; it never creates one.
            cell.CellTag = @event.CellTag;
            cell.HasPatButton = @event.HasPatButton;
            await _writer.UpsertAsync(cell).ConfigureAwait(false);

            await HandleAsync(@event.AggregateId, @event.VersionNumber).ConfigureAwait(false);
        }
        
        private async Task HandleAsync(ExperimentTestCellFromCellGroupRemoved @event)
        {
            var cell = _reader.Get().Single(item => item.ResponseId == @event.ExperimentCellId);
            cell.VersionNumber = @event.VersionNumber;
            // Removal from the group keeps the row and blanks only the tag; the row itself is
            // dropped only by CellDeleted.
            cell.CellTag = string.Empty;
            await _writer.UpsertAsync(cell).ConfigureAwait(false);

            await HandleAsync(@event.AggregateId, @event.VersionNumber).ConfigureAwait(false);
        }

        private async Task HandleAsync(CellDeleted @event)
        {
            var cell = _reader.Get().Single(item => item.ResponseId == @event.ExperimentCellId);
            // The version is set before DeleteAsync, and the sweep afterwards restamps the
            // experiment's remaining rows.
            cell.VersionNumber = @event.VersionNumber;
            await _writer.DeleteAsync(cell).ConfigureAwait(false);

            await HandleAsync(@event.AggregateId, @event.VersionNumber).ConfigureAwait(false);
        }

        /// <summary>
        /// Loads every row of the experiment and upserts each one with the given version, so an
        /// experiment with n cells costs n writes per event; an experiment with no rows is a no-op.
        /// </summary>
        private async Task HandleAsync(Guid experimentId, long versionNumber)
        {
            var experimentCells = _reader.Get().Where(item => item.ExperimentId == experimentId);
            foreach (var cell in experimentCells)
            {
                cell.VersionNumber = versionNumber;
                await _writer.UpsertAsync(cell).ConfigureAwait(false);
            }
        }
    }
}
