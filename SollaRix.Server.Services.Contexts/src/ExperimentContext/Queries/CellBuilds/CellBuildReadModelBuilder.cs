/*
 * Keeps a cell-build read model in step with cell-build aggregate events and answers single-item
 * queries from it. The builder hooks one handler per event type onto a catch-up subscription.
 * Every handler except creation first finds the existing row whose ResponseId equals the event's
 * AggregateId, then updates its version and fields and upserts it, or deletes it. Created,
 * state-changed and disassembled events also send a notification, always after the write
 * completes. GetSingleCellBuild reads from the same read model the builder writes.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellBuilds;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Events.CellBuild;
using MediatR;
using INotification = SollaRix.Server.Contract.Notification.SignalR.INotification;
using Microsoft.Extensions.Logging;

// ReSharper disable once CheckNamespace

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.CellBuilds;

/// <summary>
/// Each handler gets the stored row from the reader and writes it back through the writer.
/// </summary>
public class CellBuildReadModelBuilder : CatchupReadModelBuilderBase
{
    private readonly INotification _context;
    private readonly IReadModelReader<Contract.Contexts.ExperimentContext.Queries.CellBuilds.CellBuild> _cellBuildReader;
    private readonly IReadModelWriter<Contract.Contexts.ExperimentContext.Queries.CellBuilds.CellBuild> _cellBuildWriter;

    public CellBuildReadModelBuilder(ICatchupSubscriptionHandler subscription,
        ILogger<CellBuildReadModelBuilder> logger, IMediator mediator,
        IAggregatePositionRepository<CellBuildReadModelBuilder> position,
        INotification context,
        IReadModelReader<Contract.Contexts.ExperimentContext.Queries.CellBuilds.CellBuild> cellBuildReader,
        IReadModelWriter<Contract.Contexts.ExperimentContext.Queries.CellBuilds.CellBuild> cellBuildWriter) : base(subscription,
        logger, mediator)
    {
        _context = context;
        _cellBuildReader = cellBuildReader;
        _cellBuildWriter = cellBuildWriter;
        // Registers the stored projection position for this builder against CellBuildAggregate
        // events.
        Register(position, new ProjectionSettings(typeof(CellBuildAggregate), typeof(CellBuildReadModelBuilder)));
        // Assigns the version-only update below as the subscription's NotProcessedCallback.
        subscription.NotProcessedCallback = VersionNumberUpdaterAsync;
        subscription.RegisterEventHandler<CellBuildCreated>(HandleAsync);
        subscription.RegisterEventHandler<CellBuildDeleted>(HandleAsync);
        subscription.RegisterEventHandler<CellBuildDisassembled>(HandleAsync);
        subscription.RegisterEventHandler<CellBuildStateChanged>(HandleAsync);
        subscription.RegisterEventHandler<CellBuildTagChanged>(HandleAsync);
        subscription.RegisterEventHandler<CellBuildExperimentStarted>(HandleAsync);
    }
    
    private Task VersionNumberUpdaterAsync(IAggregateEvent @event)
    {
        // Single throws when no row or more than one row matches, so the callback fails for an
        // aggregate that has no row. The same holds for every handler below that uses this lookup.
        var cellBuild = _cellBuildReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // Only VersionNumber changes here, so the row's version keeps up with the aggregate even
        // when no other field is updated.
        cellBuild.VersionNumber = @event.VersionNumber;

        return _cellBuildWriter.UpsertAsync(cellBuild);
    }

    private async Task HandleAsync(CellBuildStateChanged @event)
    {
        // The variable is named experiment but holds the cell-build row.
        var experiment = _cellBuildReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        experiment.VersionNumber = @event.VersionNumber;
        experiment.CellBuildStateEnum = @event.TestCellStateEnum;
        // Awaiting the upsert before notifying means a listener that reacts to the message by
        // querying sees the new state.
        await _cellBuildWriter.UpsertAsync(experiment).ConfigureAwait(false);
        await _context.NotifyAsync(new CellBuildStateChangedMessage
        {
            CellBuildId = @event.AggregateId,
            VersionNumber = @event.VersionNumber,
            TestCellStateEnum = @event.TestCellStateEnum
        }).ConfigureAwait(false);
    }
    
    /// <summary>
    /// No notification is sent for a tag change, unlike the state and disassembly handlers.
    /// </summary>
    private Task HandleAsync(CellBuildTagChanged @event)
    {
        var cellBuild = _cellBuildReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        cellBuild.VersionNumber = @event.VersionNumber;
        cellBuild.CellTag = @event.CellTag;
        return _cellBuildWriter.UpsertAsync(cellBuild);
    }

    private async Task HandleAsync(CellBuildDisassembled @event)
    {
        var cellBuild = _cellBuildReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        cellBuild.VersionNumber = @event.VersionNumber;
        // Disassembly stores the event's state value on the row, just as a state change does. The
        // message sent afterwards carries only the id and version, not the state.
        cellBuild.CellBuildStateEnum = @event.TestCellStateEnum;
        await _cellBuildWriter.UpsertAsync(cellBuild).ConfigureAwait(false);
        await _context.NotifyAsync(new CellBuildDisassembledMessage
        {
            CellBuildId = @event.AggregateId,
            VersionNumber = @event.VersionNumber
        }).ConfigureAwait(false);
    }

    private Task HandleAsync(CellBuildDeleted @event)
    {
        var cellBuild = _cellBuildReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // The row fetched by Single is what gets deleted. A second delete event for the same
        // aggregate finds no row, and Single throws.
        return _cellBuildWriter.DeleteAsync(cellBuild);
    }

    private async Task HandleAsync(CellBuildCreated @event)
    {
        // Creation needs no lookup: a new row is built from the event's fields and upserted, so a
        // replayed create overwrites rather than duplicates. One constructor argument is always
        // string.Empty instead of an event value.
        await _cellBuildWriter.UpsertAsync(new Contract.Contexts.ExperimentContext.Queries.CellBuilds.CellBuild(@event.AggregateId,
            @event.VersionNumber, @event.CellTag, @event.ExperimentId, @event.CellGroupId,
            @event.TestCellStateEnum, @event.Capabilities, @event.TypeName, @event.Electrode1Weight, @event.Electrode2Weight, @event.ElectrolyteVolume,
            @event.ExperimentName, @event.CellGroupName, @event.Electrode1Material, @event.Electrode2Material, @event.ElectrolyteMaterial, 
            @event.InsulationSleeveMaterial, @event.LowerPlungerMaterial, @event.SealingRingMaterial, @event.UpperPlungerMaterial, 
            @event.ExperimentCellId, @event.BuildNumber, string.Empty, @event.TestCellId)).ConfigureAwait(false);
        
        // Sent only after the upsert above has finished.
        await _context.NotifyAsync(new CellBuildCreatedMessage
        {
            CellBuildId = @event.AggregateId,
            ExperimentId = @event.ExperimentId,
            CellGroupId = @event.CellGroupId,
            VersionNumber = @event.VersionNumber,
            TestCellStateEnum = @event.TestCellStateEnum
        }).ConfigureAwait(false);
    }

    private Task HandleAsync(CellBuildExperimentStarted @event)
    {
        // Moves the row to the event's experiment and cell group and updates the matching names,
        // with no notification.
        var cellBuild = _cellBuildReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        cellBuild.VersionNumber = @event.VersionNumber;
        cellBuild.ExperimentName = @event.ExperimentName;
        cellBuild.ExperimentId = @event.ExperimentId;
        cellBuild.CellGroupId = @event.CellGroupId;
        cellBuild.CellGroupName = @event.CellGroupName;
        cellBuild.ExperimentCellId = @event.ExperimentCellId;
        
        return _cellBuildWriter.UpsertAsync(cellBuild);
    }
}

/// <summary>
/// Serves GetSingleQuery by ResponseId straight from the read model, without going through the
/// aggregate.
/// </summary>
public class GetSingleCellBuild : IHandleSingleQuery<GetSingleQuery, Contract.Contexts.ExperimentContext.Queries.CellBuilds.CellBuild>
{
    private readonly IReadModelReader<Contract.Contexts.ExperimentContext.Queries.CellBuilds.CellBuild> _reader;

    public GetSingleCellBuild(IReadModelReader<Contract.Contexts.ExperimentContext.Queries.CellBuilds.CellBuild> reader) => _reader = reader;

    /// <summary>
    /// SingleOrDefault returns null when no row matches, so callers must handle a null result. It
    /// still throws if two rows share the id.
    /// </summary>
    public Task<Contract.Contexts.ExperimentContext.Queries.CellBuilds.CellBuild> HandleAsync(GetSingleQuery query, CancellationToken token) =>
        Task.FromResult(_reader.Get().SingleOrDefault(item => item.ResponseId == query.ResponseId));
}
