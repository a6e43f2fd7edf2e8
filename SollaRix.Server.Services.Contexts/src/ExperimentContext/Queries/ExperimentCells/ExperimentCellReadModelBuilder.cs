/*
 * Projects events from experiment definitions, executions, execution channels and devices into two
 * read models: a per-device list of channels and a per-experiment header holding one entry per
 * cell. Device events build the device and channel records, and ExperimentStarted reads them to
 * fill in each cell's device and channel names, so those devices and channels must already be
 * projected or the lookup throws. Later cell events find the header by execution id, change one
 * cell in place and upsert the whole header. For state, progress and error-log visibility changes
 * they then push a SignalR notification. Some handlers return quietly when no header exists, while
 * others use Single and throw on a missing or duplicated record.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;
using MediatR;
using Microsoft.Extensions.Logging;
using System.Linq;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCells;
using SollaRix.Server.Contract.Notification.SignalR.ExperimentCell;
using INotification = SollaRix.Server.Contract.Notification.SignalR.INotification;
using CellRunningStateEnum = SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels.CellRunningStateEnum;
using SignalRCellRunningStateEnum = SollaRix.Server.Contract.Notification.SignalR.CellRunningStateEnum;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.ExperimentCells;

public sealed class ExperimentCellReadModelBuilder : CatchupReadModelBuilderBase
{
    /// <summary>
    /// Reader and writer for the per-experiment cell headers, looked up by ResponseId, which is the
    /// experiment aggregate id.
    /// </summary>
    private readonly IReadModelReader<ExperimentCellsHeader> _cellReader;
    private readonly IReadModelWriter<ExperimentCellsHeader> _cellWriter;
    private readonly ILogger<ExperimentCellReadModelBuilder> _logger;
    /// <summary>
    /// Reader and writer for the device records that ExperimentStarted uses to resolve device and
    /// channel names for each cell.
    /// </summary>
    private readonly IReadModelReader<ExperimentCellDevice> _deviceReader;
    private readonly IReadModelWriter<ExperimentCellDevice> _deviceWriter;
    private readonly INotification _notification;

    public ExperimentCellReadModelBuilder(
        ILogger<ExperimentCellReadModelBuilder> logger,
        IReadModelReader<ExperimentCellDevice> deviceReader,
        IReadModelWriter<ExperimentCellDevice> deviceWriter,
        IReadModelWriter<ExperimentCellsHeader> cellWriter,
        IReadModelReader<ExperimentCellsHeader> cellReader,
        ICatchupSubscriptionHandler subscription,
        IAggregatePositionRepository<ExperimentCellReadModelBuilder> position,
        INotification notification,
        IMediator mediator)
        : base(subscription, logger, mediator)
    {
        _logger = logger;
        _deviceReader = deviceReader;
        _deviceWriter = deviceWriter;
        _cellWriter = cellWriter;
        _cellReader = cellReader;
        _notification = notification;

        // Declares the four aggregate types whose events feed this projection, together with the
        // position repository typed to this builder.
        Register<ExperimentCellReadModelBuilder>(position, new ProjectionSettings(new[]
        {
            typeof(ExperimentDefinitionAggregate),
            typeof(ExperimentExecutionAggregate),
            typeof(ExperimentExecutionChannelAggregate),
            typeof(DeviceAggregate)
        }, GetType()));

        // Each registration binds one event type to the HandleAsync overload taking that type,
        // chosen by overload resolution on the generic argument.
        subscription.RegisterEventHandler<StateChangedCellExecution>(HandleAsync);
        subscription.RegisterEventHandler<CellPercentageChanged>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentStarted>(HandleAsync);
        subscription.RegisterEventHandler<ConnectionMatrixChanged>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentDeleted>(HandleAsync);

        subscription.RegisterEventHandler<LastErrorLogVisible>(HandleAsync);
        subscription.RegisterEventHandler<LastErrorLogHidden>(HandleAsync);

        subscription.RegisterEventHandler<DeviceCreated>(HandleAsync);
        subscription.RegisterEventHandler<DeviceDeleted>(HandleAsync);
        subscription.RegisterEventHandler<ChannelCreated>(HandleAsync);
        subscription.RegisterEventHandler<DeviceChannelUnavailable>(HandleAsync);
        subscription.RegisterEventHandler<DeviceChannelAvailable>(HandleAsync);
    }

    // Devices

    private Task HandleAsync(DeviceChannelAvailable @event)
    {
        // Single throws if the device was never created in this read model or appears twice, so
        // DeviceCreated must be handled before any channel event for that device.
        var device = _deviceReader.Get().Single(item => item.ResponseId == @event.AggregateId);

        var channel = new ExperimentCellChannel
        {
            ChannelId = @event.ChannelId,
            ChannelName = @event.Name
        };

        // A channel id already in the list is ignored. If ChannelCreated and
        // DeviceChannelAvailable both arrive for channel 3, the device still holds one entry for
        // channel 3 and nothing is written.
        if (device.Channels.Any(item => item.ChannelId == channel.ChannelId))
        {
            return Task.CompletedTask;
        }

        // The device instance returned by the reader is changed in place, and the upsert that
        // follows stores that changed instance.
        device.Channels.Add(channel);

        return _deviceWriter.UpsertAsync(device);
    }

    private Task HandleAsync(DeviceCreated @event)
    {
        // A new device starts with an empty channel list; channels are added later by
        // ChannelCreated or DeviceChannelAvailable.
        return _deviceWriter.UpsertAsync(new ExperimentCellDevice(
            @event.AggregateId,
            @event.VersionNumber,
            @event.DeviceName,
            new List<ExperimentCellChannel>()
        ));
    }

    private Task HandleAsync(DeviceDeleted @event)
    {
        // Throws if the device is unknown; the read model entry is removed but existing cell
        // headers keep the names they copied earlier.
        var device = _deviceReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        return _deviceWriter.DeleteAsync(device);
    }

    private Task HandleAsync(ChannelCreated @event)
    {
        // Same add-if-absent logic as DeviceChannelAvailable, so either event can introduce a
        // channel.
        var device = _deviceReader.Get().Single(item => item.ResponseId == @event.AggregateId);

        var channel = new ExperimentCellChannel
        {
            ChannelId = @event.ChannelId,
            ChannelName = @event.Name
        };

        if (device.Channels.Any(item => item.ChannelId == channel.ChannelId))
        {
            return Task.CompletedTask;
        }

        device.Channels.Add(channel);

        return _deviceWriter.UpsertAsync(device);
    }

    private async Task HandleAsync(DeviceChannelUnavailable @event)
    {
        // An unknown device is skipped silently here, unlike the other device handlers.
        var device = _deviceReader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);

        if (device is not null)
        {
            // Single throws if the channel is not in the list, for example when the same channel
            // is reported unavailable twice in a row.
            var channel = device.Channels.Single(item => item.ChannelId == @event.ChannelId);
            device.Channels.Remove(channel);

            await _deviceWriter.UpsertAsync(device).ConfigureAwait(false);
        }
    }

    private async Task HandleAsync(StateChangedCellExecution @event)
    {
        // The header is found by the execution id carried in the event, while the event's own
        // AggregateId identifies the cell within that header.
        var header = _cellReader.Get().SingleOrDefault(item => item.ResponseId == @event.ExperimentExecutionId);
        if (header is null) return;
        var cell = header.Cells.Single(x => x.ExperimentCellId == @event.AggregateId);
        cell.State = @event.State;

        // Only these four simple states change RunningState; any other value leaves it as it was,
        // yet State is still updated and the notification is still sent.
        if (@event.SimpleState == ExperimentExecutionSimpleState.Stopped)
        {
            cell.RunningState = CellRunningStateEnum.Finished;
        }
        else if (@event.SimpleState == ExperimentExecutionSimpleState.Stopping)
        {
            cell.RunningState = CellRunningStateEnum.Stopping;
        }
        else if (@event.SimpleState == ExperimentExecutionSimpleState.Started)
        {
            cell.RunningState = CellRunningStateEnum.Started;
        }
        else if (@event.SimpleState == ExperimentExecutionSimpleState.Starting)
        {
            cell.RunningState = CellRunningStateEnum.Starting;
        }

        // The header is saved before notifying, so a failed save throws before any client is told
        // of the change.
        await _cellWriter.UpsertAsync(header).ConfigureAwait(false);
        _logger.LogDebug("Now sending notification: cell.RunningState {RunningState}", cell.RunningState);

        await _notification.NotifyAsync(new ExperimentCellStateChangedCellExecutionMessage
        {
            ExperimentId = header.ResponseId,
            CellGroupId = cell.CellGroupId,
            ExperimentCellId = cell.ExperimentCellId,
            CellRunningState = ToCellRunningState(cell.RunningState),
            LastLogErrorVisible = cell.LastLogErrorVisible
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Translates the contract enum to the SignalR enum value of the same name; any value not
    /// listed maps to Starting.
    /// </summary>
    private SignalRCellRunningStateEnum ToCellRunningState(SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels.CellRunningStateEnum state)
    {
        return state switch
        {
            SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels.CellRunningStateEnum.Started => SignalRCellRunningStateEnum.Started,
            SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels.CellRunningStateEnum.Finished => SignalRCellRunningStateEnum.Finished,
            SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels.CellRunningStateEnum.Stopping => SignalRCellRunningStateEnum.Stopping,
            SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels.CellRunningStateEnum.Starting => SignalRCellRunningStateEnum.Starting,
            _ => SignalRCellRunningStateEnum.Starting
        };
    }

    private async Task HandleAsync(CellPercentageChanged @event)
    {
        // A missing header is ignored, but a cell id not found in an existing header throws in
        // Single.
        var header = _cellReader.Get().SingleOrDefault(item => item.ResponseId == @event.ExperimentExecutionId);
        if (header is null) return;

        var cell = header.Cells.Single(x => x.ExperimentCellId == @event.AggregateId);
        cell.Progress = @event.Percentage;
        await _cellWriter.UpsertAsync(header).ConfigureAwait(false);

        // The message is built from the event's ids and percentage rather than from the stored
        // header.
        await _notification.NotifyAsync(new ExperimentCellPercentageAddedMessage()
        {
            ExperimentCellId = @event.AggregateId,
            ExperimentId = @event.ExperimentExecutionId,
            Percentage = @event.Percentage
        }).ConfigureAwait(false);
    }

    private Task HandleAsync(ExperimentStarted @event)
    {
        // Cells from all groups are flattened in order: groups with 3 and 2 cells give a list of
        // 5. Each starts at progress 0, Idle, with an empty connection matrix, and GetCell sets
        // its running state to Starting.
        var cells = new ExperimentCellsHeader(
            @event.AggregateId,
            @event.VersionNumber,
            @event.ExperimentName,
            @event.CellGroups.SelectMany(item => item.Cells, (group, cell) => new { Group = group, Cell = cell })
                .Select(item =>
                    GetCell(item.Group, item.Cell, 0, CellExecutionStateEnum.Idle, new ConnectionMatrixData()))
                .ToList());

        return _cellWriter.UpsertAsync(cells);
    }

    private Task HandleAsync(ConnectionMatrixChanged @event)
    {
        // Unlike the state and progress handlers, a missing header throws here instead of being
        // skipped.
        var cells = _cellReader.Get().Single(item => item.ResponseId == @event.ExperimentExecutionId);

        // The cell is matched on both its id and its group id, and the connection matrix is
        // replaced as a whole.
        var cell = cells.Cells.Single(x => x.ExperimentCellId == @event.AggregateId && x.CellGroupId == @event.CellGroupId);
        cell.ConnectionMatrixData = new ConnectionMatrixData
        {
            ComposerStepMode = @event.ComposerStepMode,
            Electrode1 = @event.Electrode1,
            Electrode2 = @event.Electrode2,
            ElectrodeR = @event.ElectrodeR
        };

        return _cellWriter.UpsertAsync(cells);
    }

    /// <summary>
    /// Copies device and channel names into the cell at creation time. Throws if the cell's device
    /// or channel is not in the device read model, which makes the whole ExperimentStarted
    /// projection fail.
    /// </summary>
    private ExperimentCell GetCell(
        CellGroup cellGroup,
        Cell cell,
        decimal progress,
        CellExecutionStateEnum state,
        ConnectionMatrixData connectionMatrixData)
    {
        var device = _deviceReader.Get().Single(item => item.ResponseId == cell.DeviceId);
        var channel = device.Channels.Single(item => item.ChannelId == cell.ChannelId);

        return new ExperimentCell(
            cell.ExperimentCellId,
            cell.CellTag,

            cellGroup.CellGroupId,
            cellGroup.CellGroupName,

            cell.DeviceId,
            device.DeviceName,

            cell.ChannelId,
            channel.ChannelName,

            progress,
            state,
            CellRunningStateEnum.Starting,
            connectionMatrixData
        );
    }

    private Task HandleAsync(ExperimentDeleted @event)
    {
        // Deleting an experiment that was never started has no header, so nothing is written.
        if (!HeaderCreatedFromStartedExperiment(@event.AggregateId, out var header))
        {
            return Task.CompletedTask;
        }

        return _cellWriter.DeleteAsync(header);
    }

    /// <summary>
    /// Returns true with the header when exactly one matches, false with null when none does, and
    /// throws when more than one matches.
    /// </summary>
    private bool HeaderCreatedFromStartedExperiment(
        Guid experimentId,
        out ExperimentCellsHeader? header)
    {
        header = _cellReader.Get().SingleOrDefault(cg => cg.ResponseId == experimentId);
        return header is not null;
    }

    private async Task HandleAsync(LastErrorLogVisible @event)
    {
        var header = _cellReader.Get().SingleOrDefault(item => item.ResponseId == @event.ExperimentExecutionId);
        if (header is null) return;

        // Matched by channel rather than cell id, so this relies on each channel appearing in at
        // most one cell of the experiment; two cells on one channel make SingleOrDefault throw.
        var cell = header.Cells.SingleOrDefault(x => x.ChannelId == @event.ChannelId);

        if (cell is null)
        {
            // The doubled braces in the interpolated string yield single braces, so {ExpId},
            // {Visible} and {ChannelId} remain structured logging placeholders filled from the
            // trailing arguments.
            _logger.LogWarning(
                $"{nameof(LastErrorLogVisible)} event: The channelId is not found inside the experiment cells! " +
                $"experiment:{{ExpId}} visible:{{Visible}}, channelId:{{ChannelId}}",
                @event.ExperimentExecutionId, true, @event.ChannelId);

            return;
        }

        // The flag is set even if it was already true, so a repeated event still writes the header
        // and sends a notification.
        cell.LastLogErrorVisible = true;
        await _cellWriter.UpsertAsync(header).ConfigureAwait(false);

        await _notification.NotifyAsync(new ExperimentCellLastErrorLogVisibleMessage()
        {
            ExperimentId = header.ResponseId,
            CellGroupId = cell.CellGroupId,
            ExperimentCellId = cell.ExperimentCellId,
            CellRunningState = ToCellRunningState(cell.RunningState),
            LastLogErrorVisible = cell.LastLogErrorVisible
        }).ConfigureAwait(false);
    }

    private async Task HandleAsync(LastErrorLogHidden @event)
    {
        var header = _cellReader.Get().SingleOrDefault(item => item.ResponseId == @event.ExperimentExecutionId);
        if (header is null) return;

        // Same channel-based lookup and warning path as the visible handler.
        var cell = header.Cells.SingleOrDefault(x => x.ChannelId == @event.ChannelId);

        if (cell is null)
        {
            _logger.LogWarning(
                $"{nameof(LastErrorLogHidden)} event: The channelId is not found inside the experiment cells! " +
                $"experiment:{{ExpId}} visible:{{Visible}}, channelId:{{ChannelId}}",
                @event.ExperimentExecutionId, false, @event.ChannelId);

            return;
        }

        cell.LastLogErrorVisible = false;
        await _cellWriter.UpsertAsync(header).ConfigureAwait(false);

        // Hiding reuses the visible message type; clients tell the two apart by
        // LastLogErrorVisible, which is false here.
        await _notification.NotifyAsync(new ExperimentCellLastErrorLogVisibleMessage()
        {
            ExperimentId = header.ResponseId,
            CellGroupId = cell.CellGroupId,
            ExperimentCellId = cell.ExperimentCellId,
            CellRunningState = ToCellRunningState(cell.RunningState),
            LastLogErrorVisible = cell.LastLogErrorVisible
        }).ConfigureAwait(false);
    }
}
