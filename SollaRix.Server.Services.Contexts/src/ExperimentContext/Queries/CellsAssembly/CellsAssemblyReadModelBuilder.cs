/*
 * Projects experiment-definition events into one CellAssembly row per experiment cell, holding its
 * group, tag, electrode weights, placed test cell, channel assignment and group capabilities. Most
 * handlers load the row by cell id with Single, change it and upsert it. Every handler then calls
 * UpdateVersionNumbersAsync, so each row of the experiment carries the event's version number. The
 * handlers for test-cell placement and channel assignment also push a SignalR notification after
 * both writes. Events with no handler here go to NotProcessedCallback, which is given this model's
 * reader and writer and a filter for the experiment's rows.
 */
using System.Linq.Expressions;
using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsAssembly;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.CellsAssembly;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssignment;
using MediatR;
using INotification = SollaRix.Server.Contract.Notification.SignalR.INotification;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.CellsAssembly;

public class CellsAssemblyReadModelBuilder : CatchupReadModelBuilderBase
{
    private readonly INotification _context;
    private readonly IReadModelReader<Contract.Contexts.ExperimentContext.Queries.CellsAssembly.CellAssembly> _reader;
    /// <summary>
    /// Device read model used only by the CellAssigned handler to turn a channel id into device and
    /// channel names.
    /// </summary>
    private readonly IReadModelReader<Contract.Contexts.DeviceContext.Queries.ChannelsDeviceNames.ChannelDeviceName> _channelDeviceNameReader;
    private readonly IReadModelWriter<Contract.Contexts.ExperimentContext.Queries.CellsAssembly.CellAssembly> _writer;

    public CellsAssemblyReadModelBuilder(
        ILogger<CellsAssemblyReadModelBuilder> logger,
        IReadModelReader<Contract.Contexts.ExperimentContext.Queries.CellsAssembly.CellAssembly> reader,
        IReadModelReader<Contract.Contexts.DeviceContext.Queries.ChannelsDeviceNames.ChannelDeviceName> channelDeviceNameReader,
        IReadModelWriter<Contract.Contexts.ExperimentContext.Queries.CellsAssembly.CellAssembly> writer,
        ICatchupSubscriptionHandler subscription,
        INotification context,
        IAggregatePositionRepository<CellsAssemblyReadModelBuilder> position,
        IMediator mediator)
        : base(subscription, logger, mediator)
    {
        _reader = reader;
        _channelDeviceNameReader = channelDeviceNameReader;
        _writer = writer;
        _context = context;
        Register(position, new ProjectionSettings(typeof(Aggregates.ExperimentDefinitions.Aggregate.ExperimentDefinitionAggregate), typeof(CellsAssemblyReadModelBuilder)));

        // For events without a handler, the callback passes the base WriteVersionNumberAsync this
        // model's reader and writer plus a filter for rows whose ExperimentId equals the event's
        // aggregate id.
        subscription.NotProcessedCallback = x => WriteVersionNumberAsync(x, _reader, _writer, item => item.ExperimentId == x.AggregateId);

        subscription.RegisterEventHandler<CellAdded>(HandleAsync);
        subscription.RegisterEventHandler<CellDeleted>(HandleAsync);
        subscription.RegisterEventHandler<CellElectrodeWeightChanged>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentTestCellToCellGroupAdded>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentTestCellFromCellGroupRemoved>(HandleAsync);
        subscription.RegisterEventHandler<CellAssigned>(HandleAsync);
        subscription.RegisterEventHandler<CellAssignmentRemoved>(HandleAsync);
        subscription.RegisterEventHandler<CellGroupCapabilitiesChanged>(HandleAsync);
    }

    /// <summary>
    /// The row is deleted before the version pass, which re-reads the experiment's rows and upserts
    /// each one it returns.
    /// </summary>
    private async Task HandleAsync(CellDeleted @event)
    {
        // Single throws if the cell has no row or several, so the cell's CellAdded must be
        // projected first; every handler that looks up by ExperimentCellId has the same
        // precondition.
        var ea = _reader.Get().Single(item => item.ResponseId == @event.ExperimentCellId);
        await _writer.DeleteAsync(ea).ConfigureAwait(false);

        await UpdateVersionNumbersAsync(@event.AggregateId, @event.VersionNumber).ConfigureAwait(false);
    }

    private async Task HandleAsync(CellElectrodeWeightChanged @event)
    {
        var ea = _reader.Get().Single(item => item.ResponseId == @event.ExperimentCellId);
        // This row gets the version here and again in UpdateVersionNumbersAsync, so it is upserted
        // twice per event, both times with the same number.
        ea.VersionNumber = @event.VersionNumber;
        // Every electrode other than Electrode1 is written to the second weight.
        if (@event.Electrode == Aggregates.ExperimentDefinitions.ElectrodeTypeEnum.Electrode1)
        {
            ea.Electrode1Weight = @event.Weight;
        }
        else
        {
            ea.Electrode2Weight = @event.Weight;
        }

        await _writer.UpsertAsync(ea).ConfigureAwait(false);
        await UpdateVersionNumbersAsync(@event.AggregateId, @event.VersionNumber).ConfigureAwait(false);
    }

    private async Task HandleAsync(ExperimentTestCellToCellGroupAdded @event)
    {
        var ea = _reader.Get().Single(item => item.ResponseId == @event.ExperimentCellId);
        ea.VersionNumber = @event.VersionNumber;
        ea.TestCellId = @event.TestCellId;
        ea.CellTag = @event.CellTag;

        await _writer.UpsertAsync(ea).ConfigureAwait(false);
        await UpdateVersionNumbersAsync(@event.AggregateId, @event.VersionNumber).ConfigureAwait(false);

        // The message is sent only after both writes have completed, so the row already holds the
        // new test cell when it goes out.
        await _context.NotifyAsync(new ExperimentTestCellToCellGroupAddedMessage()
        {
            TestCellId = @event.TestCellId,
            ExperimentId = @event.AggregateId,
            CellGroupId = @event.CellGroupId,
            ExperimentVersionNumber = @event.VersionNumber
        }).ConfigureAwait(false);
    }

    private async Task HandleAsync(ExperimentTestCellFromCellGroupRemoved @event)
    {
        var ea = _reader.Get().Single(item => item.ResponseId == @event.ExperimentCellId);
        ea.VersionNumber = @event.VersionNumber;
        // A Guid.Empty test cell id is the same unplaced state that CellAdded creates, while the
        // notification below still reports the removed test cell taken from the event.
        ea.CellTag = string.Empty;
        ea.TestCellId = Guid.Empty;

        await _writer.UpsertAsync(ea).ConfigureAwait(false);
        await UpdateVersionNumbersAsync(@event.AggregateId, @event.VersionNumber).ConfigureAwait(false);

        await _context.NotifyAsync(new ExperimentTestCellFromCellGroupRemovedMessage()
        {
            TestCellId = @event.TestCellId,
            ExperimentId = @event.AggregateId,
            CellGroupId = @event.CellGroupId,
            ExperimentVersionNumber = @event.VersionNumber
        }).ConfigureAwait(false);
    }

    private async Task HandleAsync(CellAdded @event)
    {
        // A new cell starts with no placed test cell (Guid.Empty) and an empty capability list;
        // CellGroupCapabilitiesChanged later fills that list for the whole group.
        var ea = new Contract.Contexts.ExperimentContext.Queries.CellsAssembly.CellAssembly(@event.ExperimentCellId,
            @event.VersionNumber, @event.AggregateId, @event.CellGroupId, 
            @event.CellTag, @event.Electrode1Weight, @event.Electrode2Weight, Guid.Empty, new List<ITestCellCapability>());

        await _writer.UpsertAsync(ea).ConfigureAwait(false);
        await UpdateVersionNumbersAsync(@event.AggregateId, @event.VersionNumber).ConfigureAwait(false);
    }

    private async Task HandleAsync(CellAssignmentRemoved @event)
    {
        var ea = _reader.Get().Single(item => item.ResponseId == @event.ExperimentCellId);
        ea.VersionNumber = @event.VersionNumber;
        // All three assignment fields become null here, unlike the test-cell removal, which writes
        // string.Empty to the tag.
        ea.IsAssignedTo.DeviceName = null;
        ea.IsAssignedTo.ChannelName = null;
        ea.IsAssignedTo.IsAssignedString = null;

        await _writer.UpsertAsync(ea).ConfigureAwait(false);
        await UpdateVersionNumbersAsync(@event.AggregateId, @event.VersionNumber).ConfigureAwait(false);

        await _context.NotifyAsync(new CellAssemblyCellAssignmentRemovedMessage()
        {
            ExperimentId = @event.AggregateId,
            CellGroupId = @event.CellGroupId,
            ExperimentVersionNumber = @event.VersionNumber,
            ExperimentCellId = @event.ExperimentCellId,
            IsAssigned = false
        }).ConfigureAwait(false);
    }

    private async Task HandleAsync(CellAssigned @event)
    {
        var ea = _reader.Get().Single(item => item.ResponseId == @event.ExperimentCellId);
        // Single throws if the channel id is absent from the device read model, so that model must
        // already hold the channel when this event is projected.
        var channelDeviceName = _channelDeviceNameReader.Get().Single(item => item.ResponseId == @event.ChannelId);
        
        ea.VersionNumber = @event.VersionNumber;
        ea.IsAssignedTo.DeviceName = channelDeviceName.DeviceName;
        ea.IsAssignedTo.ChannelName = channelDeviceName.ChannelName;
        // For device "D1" and channel "C3", the display string becomes "D1, C3".
        ea.IsAssignedTo.IsAssignedString = string.Join(", ", channelDeviceName.DeviceName, channelDeviceName.ChannelName);

        await _writer.UpsertAsync(ea).ConfigureAwait(false);
        await UpdateVersionNumbersAsync(@event.AggregateId, @event.VersionNumber).ConfigureAwait(false);

        await _context.NotifyAsync(new CellAssemblyCellAssignedMessage()
        {
            ExperimentId = @event.AggregateId,
            CellGroupId = @event.CellGroupId,
            ExperimentCellId = @event.ExperimentCellId,
            ExperimentVersionNumber = @event.VersionNumber,
            IsAssigned = true
        }).ConfigureAwait(false);
    }

    private async Task HandleAsync(CellGroupCapabilitiesChanged @event)
    {
        // Rows are picked by CellGroupId alone, not by experiment; if no rows match, nothing is
        // written in the loop, but the version pass below still runs.
        var ea = _reader.Get().Where(item => item.CellGroupId == @event.CellGroupId);
        foreach (var e in ea)
        {
            e.VersionNumber = @event.VersionNumber;
            // Each row in the group is given the event's capabilities collection as it stands.
            e.TestCellCapabilities = @event.TestCellCapabilities;

            await _writer.UpsertAsync(e).ConfigureAwait(false);
        }

        await UpdateVersionNumbersAsync(@event.AggregateId, @event.VersionNumber).ConfigureAwait(false);
    }

    /// <summary>
    /// Stamps every row of the experiment with the given version and upserts each one; an
    /// experiment with no rows left, as after deleting its last cell, produces no writes.
    /// </summary>
    private async Task UpdateVersionNumbersAsync(Guid experimentId, long versionNumber)
    {
        var ea = _reader.Get().Where(item => item.ExperimentId == experimentId);
        foreach (var e in ea)
        {
            e.VersionNumber = versionNumber;
            await _writer.UpsertAsync(e).ConfigureAwait(false);
        }
    }
}
