/*
 * Keeps a read model of assignable cells, one record per device channel, plus a temperature record
 * per device, both updated by events from experiment, execution, channel, device and
 * device-settings aggregates. A device's temperature record must exist before its cells are
 * inserted, because CellInserted copies the nominal and control temperatures from it. Cells are
 * found by device and channel id in most handlers, by ExperimentCellId when an assignment is
 * removed or a tag changes, and by their own id when removed. Handlers change the fetched record
 * and then upsert or delete it, and some then push a notification to clients.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AssignableCells;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsGroups;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.CellsAssignment;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Events;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssignment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;
using MediatR;
using INotification = SollaRix.Server.Contract.Notification.SignalR.INotification;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.AssignableCells
{
    public class AssignableCellsReadModelBuilder : CatchupReadModelBuilderBase
    {
        /// <summary>
        /// Cell records are read through this reader, and every change is written back through
        /// _writer.
        /// </summary>
        private readonly IReadModelReader<AssignableCell> _reader;
        /// <summary>
        /// Temperature records are keyed by ResponseId, which equals the device-settings
        /// AggregateId and the DeviceId carried by cells.
        /// </summary>
        private readonly IReadModelReader<DeviceTemperature> _temperatureReader;
        private readonly IReadModelWriter<DeviceTemperature> _temperatureWriter;
        private readonly IReadModelWriter<AssignableCell> _writer;
        /// <summary>
        /// Client notification sink, used after cells are inserted, changed or removed.
        /// </summary>
        private readonly INotification _context;

        public AssignableCellsReadModelBuilder(
            ILogger<AssignableCellsReadModelBuilder> logger,
            IReadModelReader<AssignableCell> reader,
            IReadModelWriter<AssignableCell> writer,
            IReadModelReader<DeviceTemperature> temperatureReader,
            IReadModelWriter<DeviceTemperature> temperatureWriter,
            ICatchupSubscriptionHandler subscription,
            IAggregatePositionRepository<AssignableCellsReadModelBuilder> position,
            INotification context,
            IMediator mediator)
            : base(subscription, logger, mediator)
        {
            _reader = reader;
            _writer = writer;
            _temperatureReader = temperatureReader;
            _temperatureWriter = temperatureWriter;
            _context = context;
            // Registers the projection with its position repository and the six aggregate types
            // whose events it reads.
            Register<AssignableCellsReadModelBuilder>(position, new ProjectionSettings(new List<Type>
            {
                typeof(ExperimentDefinitionAggregate),
                typeof(Aggregates.ExperimentExecutions.Aggregate.ExperimentExecutionAggregate),
                typeof(Aggregates.ExperimentExecutionChannels.Aggregate.ExperimentExecutionChannelAggregate),
                typeof(DeviceContext.Aggregates.Channels.Aggregate.ChannelAggregate),
                typeof(DeviceContext.Aggregates.Devices.Aggregate.DeviceAggregate),
                typeof(DeviceContext.Aggregates.DeviceSettings.Aggregate.DeviceSettingsAggregate),
            }, this.GetType()));

            // Each event type is routed to the HandleAsync overload whose parameter has that type.
            subscription.RegisterEventHandler<ExperimentStarted>(HandleAsync);
            subscription.RegisterEventHandler<DeviceSettingsCreated>(HandleAsync);
            subscription.RegisterEventHandler<NominalTemperatureChanged>(HandleAsync);
            subscription.RegisterEventHandler<DeviceSettingsDeleted>(HandleAsync);
            subscription.RegisterEventHandler<CellInserted>(HandleAsync);
            subscription.RegisterEventHandler<CellInfoChanged>(HandleAsync);

            subscription.RegisterEventHandler<AssignableCellSynced>(HandleAsync);
            subscription.RegisterEventHandler<CellRemoved>(HandleAsync);
            subscription.RegisterEventHandler<CellAssigned>(HandleAsync);
            subscription.RegisterEventHandler<CellAssignmentRemoved>(HandleAsync);
            subscription.RegisterEventHandler<StateChangedCellExecution>(HandleAsync);

            subscription.RegisterEventHandler<ExperimentTestCellToCellGroupAdded>(HandleAsync);
            subscription.RegisterEventHandler<DeviceNameChanged>(HandleAsync);
        }

        /// <summary>
        /// Only the Stopped state releases the cell; other states are ignored. IsAssignable and
        /// AutoAssigned are left unchanged here, unlike in the CellAssignmentRemoved handler.
        /// </summary>
        private async Task HandleAsync(StateChangedCellExecution @event)
        {
            if (@event.SimpleState == ExperimentExecutionSimpleState.Stopped)
            {
                // SingleOrDefault throws if two cells share a device and channel pair, so that
                // pair must be unique.
                var cell = _reader.Get()
                    .SingleOrDefault(item => item.DeviceId == @event.DeviceId
                        && item.ChannelId == @event.ChannelId);
                if (cell != null)
                {
                    cell.ExperimentId = Guid.Empty;
                    cell.CellGroupId = Guid.Empty;
                    cell.ExperimentCellId = Guid.Empty;
                    cell.CellTag = string.Empty;
                    cell.IsStarted = false;

                    await _writer.UpsertAsync(cell)
                        .ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Clears the experiment links of the cell that held this experiment cell and does nothing
        /// if none did. A cell is assignable again only if it was not auto-assigned:
        /// WasAutoAssigned true leaves IsAssignable false.
        /// </summary>
        private Task HandleAsync(CellAssignmentRemoved @event)
        {
            var cell = _reader.Get()
                .SingleOrDefault(item => item.ExperimentCellId == @event.ExperimentCellId);
            if (cell == null)
            {
                return Task.CompletedTask;
            }
            cell.ExperimentId = Guid.Empty;
            cell.CellGroupId = Guid.Empty;
            cell.ExperimentCellId = Guid.Empty;
            cell.CellTag = string.Empty;
            cell.IsStarted = false;
            cell.IsAssignable = !@event.WasAutoAssigned;
            cell.AutoAssigned = false;
            return _writer.UpsertAsync(cell);
        }

        /// <summary>
        /// Links the channel's cell to the experiment group and marks it no longer assignable;
        /// IsStarted is not touched. An unknown device and channel pair is ignored.
        /// </summary>
        private Task HandleAsync(CellAssigned @event)
        {
            var cell = _reader.Get()
                .SingleOrDefault(item => item.DeviceId == @event.DeviceId
                    && item.ChannelId == @event.ChannelId);
            if (cell == null)
            {
                return Task.CompletedTask;
            }
            cell.ExperimentId = @event.AggregateId;
            cell.CellGroupId = @event.CellGroupId;
            cell.ExperimentCellId = @event.ExperimentCellId;
            cell.CellTag = @event.CellTag;
            cell.AutoAssigned = @event.AutoAssigned;
            cell.IsAssignable = false;
            return _writer.UpsertAsync(cell);
        }

        /// <summary>
        /// Removes the device's temperature record if one exists, then deletes every cell of that
        /// device, one call per cell.
        /// </summary>
        private async Task HandleAsync(DeviceSettingsDeleted @event)
        {
            var deviceTemperature = _temperatureReader.Get()
                .SingleOrDefault(item => item.ResponseId == @event.AggregateId);
            if (deviceTemperature != null)
            {
                await _temperatureWriter.DeleteAsync(deviceTemperature)
                    .ConfigureAwait(false);
            }

            var summaries = _reader.Get()
                .Where(item => item.DeviceId == @event.AggregateId);
            foreach (var item in summaries)
            {
                await _writer.DeleteAsync(item).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Creates the temperature record that the NominalTemperatureChanged and CellInserted
        /// handlers later look up with Single.
        /// </summary>
        private Task HandleAsync(DeviceSettingsCreated @event)
        {
            var device = new DeviceTemperature(@event.AggregateId, @event.VersionNumber, 0, false);
            return _temperatureWriter.UpsertAsync(device);
        }

        /// <summary>
        /// Marks every cell of every group in the started experiment as started, with one upsert
        /// per cell. Single throws if a cell is missing, whereas most other handlers skip unknown
        /// cells.
        /// </summary>
        private async Task HandleAsync(ExperimentStarted @event)
        {
            foreach (var cellGroup in @event.CellGroups)
            {
                foreach (var experimentCell in cellGroup.Cells)
                {
                    var summary = _reader.Get().Single(
                        item => item.DeviceId == experimentCell.DeviceId
                        && item.ChannelId == experimentCell.ChannelId);

                    summary.IsStarted = true;

                    await _writer.UpsertAsync(summary).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Updates the device's temperature record and then copies both values onto each of its
        /// cells. This keeps existing cells in line with the record that new cells copy from.
        /// Single throws if DeviceSettingsCreated was not handled first.
        /// </summary>
        private async Task HandleAsync(NominalTemperatureChanged @event)
        {
            var deviceConfiguration = _temperatureReader.Get()
                .Single(item => item.ResponseId == @event.AggregateId);

            deviceConfiguration.NominalTemperature = @event.NominalTemperature;
            deviceConfiguration.ControlTemperature = @event.ControlTemperature;

            await _temperatureWriter.UpsertAsync(deviceConfiguration)
                .ConfigureAwait(false);

            var deviceCellGroups = _reader.Get()
                .Where(item => item.DeviceId == @event.AggregateId);

            foreach (var cell in deviceCellGroups)
            {
                cell.ControlTemperature = @event.ControlTemperature;
                cell.NominalTemperature = @event.NominalTemperature;

                await _writer.UpsertAsync(cell)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Single throws if the device has no temperature record yet.
        /// </summary>
        private async Task HandleAsync(CellInserted @event)
        {
            var deviceConfiguration = _temperatureReader.Get()
                .Single(item => item.ResponseId == @event.DeviceId);

            // The event's CellId becomes the record id and its AggregateId the channel id; the
            // temperatures come from the device's record.
            var summary = new AssignableCell(
                @event.CellId,
                0,
                @event.DeviceId,
                @event.DeviceName,
                @event.AggregateId,
                @event.ChannelName,
                deviceConfiguration.NominalTemperature,
                deviceConfiguration.ControlTemperature,
                0,
                @event.CellTag,
                false,
                false,
                true);

            await _writer.UpsertAsync(summary)
                .ConfigureAwait(false);

            // The notification is sent only after the new record has been written.
            await _context.NotifyAsync(new CellInsertedMessage
            {
                ChannelId = @event.AggregateId,
                CellId = @event.CellId,
                CellTag = @event.CellTag,
                ChannelName = @event.ChannelName,
                DeviceId = @event.DeviceId,
                DeviceName = @event.DeviceName
            })
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Overwrites the assignment fields from the event; CellTag and IsStarted keep their stored
        /// values. Single throws if the cell does not exist.
        /// </summary>
        private Task HandleAsync(AssignableCellSynced @event)
        {
            var cell = _reader.Get()
                .Single(
                item => item.DeviceId == @event.DeviceId
                && item.ChannelId == @event.AggregateId);
            cell.ExperimentId = @event.ExperimentId;
            cell.CellGroupId = @event.CellGroupId;
            cell.ExperimentCellId = @event.ExperimentCellId;
            cell.AutoAssigned = @event.AutoAssigned;
            cell.IsAssignable = @event.IsAssignable;
            return _writer.UpsertAsync(cell);
        }

        /// <summary>
        /// The stored record gets the new HasPatButton and always has IsAssignable cleared, while
        /// the message forwards the event's own HasPatButton and IsAssignable values.
        /// </summary>
        private async Task HandleAsync(CellInfoChanged @event)
        {
            var cell = _reader.Get()
                .Single(item => item.DeviceId == @event.DeviceId
                && item.ChannelId == @event.AggregateId);
            cell.HasPatButton = @event.HasPatButton;
            cell.IsAssignable = false;
            await _writer.UpsertAsync(cell).ConfigureAwait(false);

            await _context.NotifyAsync(new CellInfoChangedMessage()
            {
                ChannelId = @event.AggregateId,
                HasPatButton = @event.HasPatButton,
                IsAssignable = @event.IsAssignable,
            })
                .ConfigureAwait(false);
        }

        private async Task HandleAsync(CellRemoved @event)
        {
            // Matches on ResponseId, the id the cell was given from CellInserted's CellId.
            var cell = _reader.Get()
                .SingleOrDefault(item => item.ResponseId == @event.CellId);
            // Clients are notified only when a record was actually deleted.
            if (cell != null)
            {
                await _writer.DeleteAsync(cell).ConfigureAwait(false);

                await _context.NotifyAsync(new CellRemovedMessage()
                {
                    ChannelId = @event.AggregateId,
                    DeviceId = @event.DeviceId,
                    CellId = @event.CellId
                })
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Updates the tag only for a cell already linked to this experiment cell; otherwise
        /// nothing happens.
        /// </summary>
        private async Task HandleAsync(ExperimentTestCellToCellGroupAdded @event)
        {
            var cell = _reader.Get()
                .SingleOrDefault(item => item.ExperimentCellId == @event.ExperimentCellId);
            if (cell != null)
            {
                cell.CellTag = @event.CellTag;
                await _writer.UpsertAsync(cell)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Copies the new name onto every cell of the device, one upsert each; a device without
        /// cells is a no-op.
        /// </summary>
        private async Task HandleAsync(DeviceNameChanged @event)
        {
            var assignableCellsForDevice = _reader.Get()
                .Where(item => item.DeviceId == @event.AggregateId);

            foreach (var item in assignableCellsForDevice)
            {
                item.DeviceName = @event.DeviceName;
                await _writer.UpsertAsync(item)
                    .ConfigureAwait(false);
            }
        }
    }
}
