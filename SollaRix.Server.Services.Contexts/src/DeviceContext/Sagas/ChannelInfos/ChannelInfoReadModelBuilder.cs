/*
 * Keeps a per-channel read model (ChannelInfo) and a per-channel experiment link
 * (ChannelExperiment) up to date from device, channel, experiment-execution and cell-execution
 * events, and pushes each change out as an added, updated or removed notification. Each handler
 * follows the same pattern: it looks up the channel row by ResponseId (or all rows by DeviceId or
 * ExperimentId), changes fields, writes the row back or deletes it, and then notifies. Before each
 * notification the channel's live connection state is copied in from the controller collection.
 * ChannelExperiment records outlive ChannelInfo rows and cell removal, so ChannelAvailable and
 * CellInserted can restore a running experiment onto a rebuilt or re-occupied channel. These
 * records go away only when an experiment or cell execution stops or the device is deleted.
 */
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Contexts.DeviceContext.Saga.ChannelInfos;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.Device;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events;
using MediatR;
using Microsoft.Extensions.Logging;
using INotification = SollaRix.Server.Contract.Notification.SignalR.INotification;
using ChannelCreated = SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events.ChannelCreated;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.ChannelInfos;

public class ChannelInfoReadModelBuilder : SagaBase
{
    /// <summary>
    /// Sink for the SignalR messages built in the Notify helpers.
    /// </summary>
    private readonly INotification          _context;
    private readonly IReadModelReader<ChannelInfo> _reader;
    private readonly IReadModelWriter<ChannelInfo> _writer;
    /// <summary>
    /// ChannelExperiment rows are keyed by the channel's ResponseId and hold the experiment, cell
    /// tag and ExperimentCellId that a channel is running, independent of whether its ChannelInfo
    /// row currently exists.
    /// </summary>
    private readonly IReadModelReader<ChannelExperiment> _experimentReader;
    private readonly IReadModelWriter<ChannelExperiment> _experimentWriter;
    /// <summary>
    /// Source of live controller connections per DeviceId, used for the connection state and for
    /// the sync acknowledgement.
    /// </summary>
    private readonly IControllerCollection _controllerCollection;

    public ChannelInfoReadModelBuilder(INotification                               context,
                                       IReadModelReader<ChannelInfo>               reader,
                                       IReadModelWriter<ChannelInfo>               writer,
                                       IReadModelReader<ChannelExperiment>         experimentReader,
                                       IReadModelWriter<ChannelExperiment>         experimentWriter,
                                       ICatchupSubscriptionHandler                 subscription,
                                       IAggregatePositionRepository<ChannelInfoReadModelBuilder>     position, 
                                       IControllerCollection                       controllerCollection,
                                       ILogger<ChannelInfoReadModelBuilder>        logger,
                                       SagaSettings                                sagaSettings,
                                       IMediator                                   mediator) : base(subscription, logger, mediator, sagaSettings)
    {
        _context      = context;
        _reader = reader;
        _writer       = writer;
        _experimentReader = experimentReader;
        _experimentWriter = experimentWriter;
        _controllerCollection = controllerCollection;

        // The four aggregate types whose events feed this builder; they go into the projection
        // settings together with this builder's type.
        var types = new List<Type>
        {
            typeof(DeviceAggregate),
            typeof(ChannelAggregate),
            typeof(ExperimentExecutionAggregate),
            typeof(ExperimentExecutionChannelAggregate)
        
        };
        
        ProjectionSettings projectionSettings = new(types, typeof(ChannelInfoReadModelBuilder));


        // Registration with the position repository happens before the handlers are attached
        // below.
        Register(position, projectionSettings);

        // Each event type is bound to the matching HandleAsync overload; an event type not listed
        // here never reaches this class.
        subscription.RegisterEventHandler<DeviceDeleted>(HandleAsync);
        
        subscription.RegisterEventHandler<ChannelCreated>(HandleAsync);
        subscription.RegisterEventHandler<ChannelUnavailable>(HandleAsync);
        subscription.RegisterEventHandler<ChannelAvailable>(HandleAsync);
        subscription.RegisterEventHandler<BoardInfoChanged>(HandleAsync);
        subscription.RegisterEventHandler<CellInfoChanged>(HandleAsync);
        subscription.RegisterEventHandler<CellInserted>(HandleAsync);
        subscription.RegisterEventHandler<CellRemoved>(HandleAsync);
        subscription.RegisterEventHandler<ChannelRenamed>(HandleAsync);
        subscription.RegisterEventHandler<ChannelTypeChanged>(HandleAsync);
        subscription.RegisterEventHandler<ChannelSynchronizationCompleted>(HandleAsync);

        subscription.RegisterEventHandler<ExperimentExecutionCreated>(HandleAsync);
        subscription.RegisterEventHandler<StateChangedExperimentExecution>(HandleAsync);
        
        subscription.RegisterEventHandler<StateChangedCellExecution>(HandleAsync);
    }


    /// <summary>
    /// Not a read-model change: it forwards the completed synchronisation to the device's live
    /// connection, or does nothing if the device has no connection.
    /// </summary>
    private async Task HandleAsync(ChannelSynchronizationCompleted @event)
    {
        // While RestoreRunning is set the handler returns at once, so replayed events don't send
        // sync acknowledgements to controllers.
        if(RestoreRunning) return;
        
        var connection = _controllerCollection.GetConnection(@event.DeviceId);
        
        if (connection != null)
        {
            await connection.ChannelSyncedAsync(@event.AggregateId).ConfigureAwait(false);
        }
        
    }
    /// <summary>
    /// Copies the live state of the matching channel connection into ChannelInfoState as a string.
    /// If either the device connection or the channel within it is missing, it logs a warning and
    /// leaves the field unchanged, and the caller still sends its notification.
    /// </summary>
    private void FillChannelInfoWithState(ChannelInfo channelInfo)
    {
        var controllerConnection = _controllerCollection.GetConnection(channelInfo.DeviceId);
        if (controllerConnection is null)
        {
            Logger.LogWarning("Cannot find connection with DeviceId {DeviceId}", channelInfo.DeviceId);
            return;
        }
        
        // SingleOrDefault throws if the controller lists the same ChannelId more than once; zero
        // matches gives null and the warning below.
        var channelConnection = controllerConnection.State.Connections.SingleOrDefault(item => item.ChannelId == channelInfo.ResponseId);
        if (channelConnection is null)
        {
            Logger.LogWarning("Cannot find chanel with ChannelId:{ChannelId} connection with DeviceId {DeviceId}", channelInfo.ResponseId,channelInfo.DeviceId);
            return;
        }
        
        channelInfo.ChannelInfoState = channelConnection.State.ToString();
    }
    
    /// <summary>
    /// Each of the three Notify helpers fills in the live state after the row has already been
    /// written, so the state is part of the message content.
    /// </summary>
    private Task NotifyUpdateAsync(ChannelInfo channelInfo)
    {

        FillChannelInfoWithState(channelInfo);
        return _context.NotifyAsync(new ChannelInfoUpdatedMessage(channelInfo));
    }
    private Task NotifyAddedAsync(ChannelInfo channelInfo)
    {

        FillChannelInfoWithState(channelInfo);
        return _context.NotifyAsync(new ChannelInfoAddedMessage(channelInfo));
    }
    private Task NotifyRemovedAsync(ChannelInfo channelInfo)
    {

        FillChannelInfoWithState(channelInfo);
        return _context.NotifyAsync(new ChannelInfoRemovedMessage(channelInfo));
    }

    /// <summary>
    /// Single requires exactly one ChannelInfo row for the channel and throws otherwise; the same
    /// precondition holds for the CellInfoChanged, ChannelRenamed, CellInserted and
    /// BoardInfoChanged handlers.
    /// </summary>
    private async Task HandleAsync(ChannelTypeChanged @event)
    {
        var channel = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        channel.Type = @event.Type.ToChannelInfoType();
        await _writer.UpsertAsync(channel).ConfigureAwait(false);
        await NotifyUpdateAsync(channel).ConfigureAwait(false);
    }

    private async Task HandleAsync(CellInfoChanged @event)
    {
        var channel = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        channel.CellTag = @event.CellTag;
        
        await _writer.UpsertAsync(channel).ConfigureAwait(false);
        await NotifyUpdateAsync(channel).ConfigureAwait(false);
    }

    private async Task HandleAsync(ChannelRenamed @event)
    {
        var channel = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        channel.ChannelName = @event.ChannelName;
        await _writer.UpsertAsync(channel).ConfigureAwait(false);
        await NotifyUpdateAsync(channel).ConfigureAwait(false);
    }

    /// <summary>
    /// Only the Stopped state does anything; every other experiment state is ignored here. Per-cell
    /// test state is kept by the StateChangedCellExecution handler.
    /// </summary>
    private async Task HandleAsync(StateChangedExperimentExecution @event)
    {
        if (@event.State == ExperimentExecutionSimpleState.Stopped)
        {
            // Selects every channel whose ExperimentId is the stopped experiment; if none match,
            // the loop body never runs.
            var channels = _reader.Get().Where(item => item.ExperimentId == @event.AggregateId);
            foreach (var channel in channels)
            {
                var channelExperiment = _experimentReader.Get().SingleOrDefault(item => item.ResponseId == channel.ResponseId);
                if (channelExperiment is not null)
                {
                    // Removing the link means a later ChannelAvailable or CellInserted for this
                    // channel no longer restores the experiment.
                    await _experimentWriter.DeleteAsync(channelExperiment).ConfigureAwait(false);
                }

                // ExperimentCellId and TestState are left as they are by this handler.
                channel.IsTesting     = false;
                channel.ExperimentId  = Guid.Empty;

                await _writer.UpsertAsync(channel).ConfigureAwait(false);
                await NotifyUpdateAsync(channel).ConfigureAwait(false);
            }

        }
    }

    private async Task HandleAsync(ExperimentExecutionCreated @event)
    {
        // Walks every cell of every cell group, so one experiment can mark many channels as
        // testing in a single event.
        foreach (var cellGroupCreated in @event.CellGroups)
        {
            foreach (var cell in cellGroupCreated.Cells)
            {

                var channel = _reader.Get().SingleOrDefault(item => item.ResponseId == cell.ChannelId);
                if (channel is null)
                {
                    Logger.LogWarning( "Cell with ExperimentCellId : {ExperimentCellId} got invalid ChannelId : {ChannelId}. Channel not Found",
                                      cell.ExperimentCellId,
                                      cell.ChannelId);
                    // A cell pointing to an unknown channel is logged and skipped, and the
                    // remaining cells are still processed.
                    continue;
                }
                
                channel.ExperimentCellId = cell.ExperimentCellId;
                channel.CellTag       = cell.CellTag;
                channel.IsTesting     = true;
                channel.ExperimentId  = @event.AggregateId;
                await _writer.UpsertAsync(channel).ConfigureAwait(false);
                // The link is stored separately so it survives the channel going unavailable or
                // its cell being removed. For example, a channel that becomes unavailable and then
                // available again gets this experiment, tag and ExperimentCellId back from this
                // record.
                await _experimentWriter.UpsertAsync(new ChannelExperiment(cell.ChannelId, 0, @event.AggregateId,cell.CellTag,cell.ExperimentCellId)).ConfigureAwait(false);
                await NotifyUpdateAsync(channel).ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Driven by the per-channel execution state. TestState is updated on every event, while the
    /// experiment fields are cleared only when SimpleState is Stopped.
    /// </summary>
    private async Task HandleAsync(StateChangedCellExecution @event)
    {
            var channel = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.ChannelId);
            if (channel is null)
            {
                Logger.LogWarning("ExperimentExecutionChannel with ExperimentCellId : {AggregateId} got invalid ChannelId : {ChannelId}. Channel not Found",
                                  @event.AggregateId,
                                  @event.ChannelId);
                // An unknown channel is logged and the event dropped without a write or
                // notification.
                return;
            }
            // Mapped through ToChannelTestStateEnum, which throws for unmapped values before
            // anything is written.
            channel.TestState = ToChannelTestStateEnum(@event.State);
            // For example, State Finishing with SimpleState Stopped gives TestState Finished,
            // IsTesting false, empty ExperimentId and ExperimentCellId, and the channel's
            // ChannelExperiment row deleted.
            if (@event.SimpleState == ExperimentExecutionSimpleState.Stopped)
            {
                channel.ExperimentCellId = Guid.Empty;
                channel.IsTesting     = false;
                channel.ExperimentId  = Guid.Empty;

                var channelExperiment =
                    _experimentReader.Get().SingleOrDefault(item => item.ResponseId == @event.ChannelId);
                if (channelExperiment is not null)
                {
                    await _experimentWriter.DeleteAsync(channelExperiment).ConfigureAwait(false);
                }
            }
            
            
            await _writer.UpsertAsync(channel).ConfigureAwait(false);
            await NotifyUpdateAsync(channel).ConfigureAwait(false);
    }

    /// <summary>
    /// A missing row is tolerated here: no write and no notification.
    /// </summary>
    private async Task HandleAsync(CellRemoved @event)
    {
        var channel = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);
        if (channel is not null)
        {
            // The cell and testing fields are cleared, but the ChannelExperiment record is kept,
            // so inserting a cell again restores the experiment.
            channel.CellId        = Guid.Empty;
            channel.CellTag       = string.Empty;
            channel.IsOccupied    = false;
            channel.IsTesting     = false;
            channel.ExperimentId  = Guid.Empty;

            await _writer.UpsertAsync(channel).ConfigureAwait(false);
            await NotifyUpdateAsync(channel).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Sets the cell from the event and then, if an experiment link exists, overlays the experiment
    /// fields.
    /// </summary>
    private async Task HandleAsync(CellInserted @event)
    {
        var channel = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        channel.CellId     = @event.CellId;
        channel.CellTag    = @event.CellTag;
        channel.IsOccupied = true;

        var channelExperiment = _experimentReader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);
        if (channelExperiment is not null)
        {
            channel.ExperimentId  = channelExperiment.ExperimentId;
            channel.IsTesting     = true;
            // The stored experiment's tag replaces the tag that came with the inserted cell.
            channel.CellTag       = channelExperiment.CellTag;
            channel.ExperimentCellId = channelExperiment.ExperimentCellId;
        }

        await _writer.UpsertAsync(channel).ConfigureAwait(false);
        await NotifyUpdateAsync(channel).ConfigureAwait(false);
    }

    private async Task HandleAsync(BoardInfoChanged @event)
    {
        var channel = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        channel.FirmwareDate            = @event.FirmwareDate;
        channel.FirmwareVersion         = @event.FirmwareVersion;
        channel.ChannelBoardRevision    = @event.BoardVersion;
        channel.ChannelBoardId          = @event.BoardId;

        await _writer.UpsertAsync(channel).ConfigureAwait(false);
        await NotifyUpdateAsync(channel).ConfigureAwait(false);
    }

    /// <summary>
    /// Deletes the row but not its ChannelExperiment record; a later ChannelAvailable rebuilds the
    /// row from that record.
    /// </summary>
    private async Task HandleAsync(ChannelUnavailable @event)
    {
        var channel = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);
        if (channel is not null)
        {
            await _writer.DeleteAsync(channel).ConfigureAwait(false);
            // The removed notification carries the in-memory copy of the deleted row.
            await NotifyRemovedAsync(channel).ConfigureAwait(false);
        }
    }

    private async Task HandleAsync(ChannelAvailable @event)
    {
        // This rebuilds from scratch, so board and firmware details, Type and CellId are not
        // carried over. Type keeps its default rather than Voltage.
        var channel = new ChannelInfo(@event.AggregateId, @event.VersionNumber)
                      {
                          CellId           = Guid.Empty,
                          CellTag          = string.Empty,
                          DeviceId         = @event.DeviceId,
                          IsTesting        = false,
                          DeviceName       = @event.DeviceName,
                          IsOccupied       = false,
                          ExperimentId     = Guid.Empty,
                          ChannelNumber    = @event.ChannelNumber,
                          ChannelName      = @event.ChannelName,
                          TestState        = ChannelTestState.NotTesting
                          
                      };

        // The run found here restores the tag, the occupied flag, the testing flag and the
        // ExperimentId.
        var channelExperiment = _experimentReader.Get().SingleOrDefault(item => item.ResponseId == channel.ResponseId);
        // With no stored link the channel stays at the not-occupied, not-testing defaults set
        // above.
        if (channelExperiment is not null)
        {
            channel.ExperimentId = channelExperiment.ExperimentId;
            channel.CellTag = channelExperiment.CellTag;
            channel.IsOccupied = true;
            channel.IsTesting = true;
            channel.ExperimentCellId = channelExperiment.ExperimentCellId;
        }
        
        
        await _writer.UpsertAsync(channel).ConfigureAwait(false);
        await NotifyAddedAsync(channel).ConfigureAwait(false);
    }

    /// <summary>
    /// Creates a fresh row with no cell, no experiment and type Voltage, and announces it as added.
    /// It writes no ChannelExperiment data.
    /// </summary>
    private async Task HandleAsync(ChannelCreated @event)
    {
        var channel = new ChannelInfo(@event.AggregateId, @event.VersionNumber)
                      {
                          CellId        = Guid.Empty,
                          CellTag       = string.Empty,
                          DeviceId      = @event.DeviceId,
                          IsTesting     = false,
                          DeviceName    = @event.DeviceName,
                          IsOccupied    = false,
                          ExperimentId  = Guid.Empty,
                          ChannelNumber = @event.ChannelNumber,
                          ChannelName   = @event.ChannelName,
                          TestState     = ChannelTestState.NotTesting,
                          Type = ChannelInfoType.Voltage
                      };

        await _writer.UpsertAsync(channel).ConfigureAwait(false);
        await NotifyAddedAsync(channel).ConfigureAwait(false);
    }

    /// <summary>
    /// Removes every channel row of the deleted device along with its experiment link, one removed
    /// notification per channel. A device with no channels produces no writes or notifications.
    /// </summary>
    private async Task HandleAsync(DeviceDeleted @event)
    {
        var channels = _reader.Get().Where(item => item.DeviceId == @event.AggregateId);
        foreach (var channel in channels)
        {
            var channelExperiment = _experimentReader.Get().SingleOrDefault(item => item.ResponseId == channel.ResponseId);
            if (channelExperiment is not null)
            {
                // The link is deleted first so that no ChannelExperiment row remains for a channel
                // that no longer exists.
                await _experimentWriter.DeleteAsync(channelExperiment).ConfigureAwait(false);
            }
            
            await _writer.DeleteAsync(channel).ConfigureAwait(false);
            await NotifyRemovedAsync(channel).ConfigureAwait(false);
        }
    }
    
    /// <summary>
    /// Maps the detailed cell state to the coarse channel state. Every active phase, from the
    /// starts through stopping and aborting, counts as Testing. An enum value added later throws
    /// instead of falling back to a default, so the mapping must be extended along with the enum.
    /// </summary>
    private static ChannelTestState ToChannelTestStateEnum(CellExecutionStateEnum state)
        => state switch
        {
            CellExecutionStateEnum.Idle => ChannelTestState.NotTesting,
            CellExecutionStateEnum.StartingWithReset => ChannelTestState.Testing,
            CellExecutionStateEnum.StartingWithScript => ChannelTestState.Testing,
            CellExecutionStateEnum.ScriptRunning => ChannelTestState.Testing,
            CellExecutionStateEnum.Stopping => ChannelTestState.Testing,
            CellExecutionStateEnum.Aborting => ChannelTestState.Testing,
            CellExecutionStateEnum.Finishing => ChannelTestState.Finished,
            CellExecutionStateEnum.UnrecoverableError => ChannelTestState.Error,
            _ => throw new ArgumentOutOfRangeException(nameof(state), state, null)
        };
}
