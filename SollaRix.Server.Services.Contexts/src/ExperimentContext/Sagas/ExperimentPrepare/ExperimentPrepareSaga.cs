/*
 * Tracks, for each started experiment, the measurements each script prepares, and turns them into
 * AddMeasurementToCell commands. A catch-up subscription over five aggregate types feeds six event
 * handlers. These handlers share state only through the ExperimentPrepareInfo read model, which
 * they look up by ResponseId. ExperimentStarted has to be handled first, because most later
 * handlers use Single on that lookup and throw when no record exists. MeasurementPrepared and
 * MeasurementToSeriesAssigned save their change and then, outside a restore, run a check over the
 * script's prepared measurements. That check notifies clients when a series count is expected and
 * sends the command for each measurement not yet flagged IsAddedToCell.
 */
using System.Linq;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.Graph;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Events;
using Microsoft.Extensions.Logging;
using MediatR;
using INotification = SollaRix.Server.Contract.Notification.SignalR.INotification;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentPrepare;

/// <summary>
/// Saga whose only persistent state is the ExperimentPrepareInfo read model, so every handler
/// reloads that model from the reader instead of keeping data in fields.
/// </summary>
public class ExperimentPrepareSaga : SagaBase
{
    private readonly ILogger<ExperimentPrepareSaga> _logger;
    /// <summary>
    /// Called directly to execute the command, rather than sending the command through the mediator
    /// passed to the base class.
    /// </summary>
    private readonly IHandleCommand<AddMeasurementToCell> _addMeasurementCommandHandler;
    /// <summary>
    /// Get() returns every stored record, and each handler filters it by ResponseId, the experiment
    /// execution id taken from ExperimentStarted.
    /// </summary>
    private readonly IReadModelReader<ExperimentPrepareInfo> _reader;
    private readonly IReadModelWriter<ExperimentPrepareInfo> _writer;
    private readonly INotification _notification;



    /// <summary>
    /// Registers both the catch-up projection and the event handlers, so events from any of the
    /// five listed aggregate types reach the matching HandleAsync overload.
    /// </summary>
    public ExperimentPrepareSaga(ILogger<ExperimentPrepareSaga> logger,
        IHandleCommand<AddMeasurementToCell> addMeasurementCommandHandler,
        IReadModelReader<ExperimentPrepareInfo> reader,
        IReadModelWriter<ExperimentPrepareInfo> writer,
        INotification notification,
        ICatchupSubscriptionHandler subscription,
        IMediator mediator,
        IAggregatePositionRepository<ExperimentPrepareSaga> position,
        SagaSettings settings) : base(subscription, logger, mediator, settings)
    {
        RestorePriority = 90;
        _logger = logger;
        _addMeasurementCommandHandler = addMeasurementCommandHandler;
        _reader = reader;
        _writer = writer;
        _notification = notification;

        //Catchup subscription
        Register(position,
            new ProjectionSettings(new List<Type> { typeof(ExperimentDefinitionAggregate), 
                typeof(ExperimentExecutionAggregate),
                typeof(ExperimentExecutionChannelAggregate), 
                typeof(GraphAggregate),
                typeof(GraphColumnTemplateAggregate) }, 
                typeof(ExperimentPrepareSaga)));
        
        //Subscriptions
        subscription.RegisterEventHandler<ExperimentStarted>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentDeleted>(HandleAsync);
        subscription.RegisterEventHandler<MeasurementPrepared>(HandleAsync);
        subscription.RegisterEventHandler<ScriptInitCompleted>(HandleAsync);
        subscription.RegisterEventHandler<MeasurementToSeriesAssigned>(HandleAsync);
        subscription.RegisterEventHandler<ExpectedSeriesToCreateDelivered>(HandleAsync);
    }
    
    
    // ------------------------------------------------------------------
    private Task HandleAsync(ExperimentStarted @event)
    {
        // Creates the record that the Single lookups in the later handlers depend on; it starts
        // with no started scripts.
        return _writer.UpsertAsync(new ExperimentPrepareInfo(@event.AggregateId, 0));
    }

 
    private async Task HandleAsync(ExperimentDeleted @event)
    {
        // SingleOrDefault is used because deleting an experiment that was never started is a
        // normal case, but two records with the same id would still throw.
        var info = _reader.Get().SingleOrDefault(info => info.ResponseId == @event.AggregateId);
        if (info == null)
        {
            _logger.LogTrace("The deleted experiment id:{Id} hasn't been started", @event.AggregateId);
            return;
        }

        await _writer.DeleteAsync(info).ConfigureAwait(false);
    }

    // ------------------------------------------------------------------
    private async Task HandleAsync(MeasurementPrepared @event)
    {
        //MeasurementPrepared causes CheckCanAddMeasurementToCell 
        _logger.LogInformation(" ### MEASUREMENTPREPARED, ExperimentId:{ExperimentId}, MeasurementId:{MeasurementId}, log:{IsLog}", @event.ExperimentExecutionId, @event.MeasurementId, @event.IsLogfile);
        // Single throws when ExperimentStarted for this execution has not been handled yet, or
        // when duplicate records exist.
        var prepareInfo = _reader.Get().Single(info => info.ResponseId == @event.ExperimentExecutionId);
        
        // The first prepared measurement of a script creates its StartedScript entry; later ones
        // for the same ScriptId append to that entry.
        var startedScripts = prepareInfo.StartedScripts.SingleOrDefault(info => info.ScriptId == @event.ScriptId);
        if (startedScripts == null)
        {
            startedScripts = new StartedScript { ScriptId = @event.ScriptId };
            prepareInfo.StartedScripts.Add(startedScripts);
        }

        // Copies every field that AddMeasurementToCell needs, because the command may be sent
        // while handling a later event that does not carry these values.
        startedScripts.PreparedMeasurements.Add(new MeasurementPrepareInfo
        {
            ExperimentCellId = @event.AggregateId,
            CellTag = @event.CellTag,
            ChannelId = @event.ChannelId,
            ComposerId = @event.ComposerId,
            ComposerName = @event.ComposerName,
            CorrelationId = @event.CorrelationId,
            DeviceId = @event.DeviceId,
            ExperimentName = @event.ExperimentName,
            FileName = @event.FileName,
            IsLogfile = @event.IsLogfile,
            MeasurementId = @event.MeasurementId,
            ScriptId = @event.ScriptId,
            CellGroupId = @event.CellGroupId,
            CellGroupName = @event.CellGroupName,
            ExperimentExecutionId = @event.ExperimentExecutionId,
            FieldListId = @event.FieldListId,
            FieldDetailsList = @event.FieldDetailsList,
            StringIntegerMapping = @event.StringIntegerMapping,
            EventId = @event.EventId,
        });

        await _writer.UpsertAsync(prepareInfo).ConfigureAwait(false);

        // During a restore only the read model is rebuilt; no checks, notifications or commands
        // are produced.
        if (RestoreRunning) return;
        
        await CheckCanAddMeasurementToCellAsync(@event, @event.ExperimentExecutionId, @event.ScriptId).ConfigureAwait(false);
    }


    // ------------------------------------------------------------------
    private async Task HandleAsync(MeasurementToSeriesAssigned @event)
    {
        //MeasurementToSeriesAssigned causes CheckCanAddMeasurementToCell 
        var prepareInfo = _reader.Get().Single(info => info.ResponseId == @event.ExperimentId);
        // Covers a series assignment that arrives for a script with no prepared measurement yet;
        // nothing is saved and no check runs.
        var startedScript = prepareInfo.StartedScripts.SingleOrDefault(x => x.ScriptId == @event.ScriptId);
        if (startedScript == null)
        {
            _logger.LogError(" ### ScriptId:{SId} not found in StartedScripts! Series will not be be stored to ReadModel", @event.ScriptId);
            return;
        }

        // The record is saved unchanged; the event's real effect is to re-run the check for this
        // script.
        await _writer.UpsertAsync(prepareInfo).ConfigureAwait(false);

        if (RestoreRunning) return;
        
        await CheckCanAddMeasurementToCellAsync(@event, @event.ExperimentId, @event.ScriptId).ConfigureAwait(false);
    }

    // ------------------------------------------------------------------
    private async Task HandleAsync(ScriptInitCompleted @event)
    {
        // This message is sent once init completes and is not stored in the read model.
        // StartingState and the displayed text both read Running.
        await _notification.NotifyAsync(new ScriptStartingStateMessage
        {
            ExperimentCellId = @event.AggregateId,
            ComposerId = @event.ComposerId,
            Text = "Running",
            StartingState = ScriptStartingEnum.Running
        }).ConfigureAwait(false);
    }

    // ------------------------------------------------------------------
    private Task HandleAsync(ExpectedSeriesToCreateDelivered @event)
    {
        // Replaces the whole per-field-list count map. No check runs here, so already prepared
        // measurements wait for the next MeasurementPrepared or MeasurementToSeriesAssigned of
        // their script.
        var prepareInfo = _reader.Get().Single(info => info.ResponseId == @event.ExperimentId);
        prepareInfo.NumberOfSeriesToCreateInFieldLists = @event.NumberOfSeriesToCreateInFieldLists;
        return _writer.UpsertAsync(prepareInfo);
    }

    // ------------------------------------------------------------------
    private async Task CheckCanAddMeasurementToCellAsync(ICommunicationObject @event, Guid experimentId, Guid scriptId)
    {
        // Both lookups use Single. Both callers only get here after the script entry has been
        // created or found, so the script lookup finds it.
        var prepareInfo = _reader.Get().Single(info => info.ResponseId == experimentId);
        var startedScript = prepareInfo.StartedScripts.Single(s => s.ScriptId == scriptId);
        // Walks all of the script's measurements on every check; the IsAddedToCell flag keeps
        // those already sent from being sent again.
        foreach (var preparedMeasurement in startedScript.PreparedMeasurements)
        {
            // The default paths in the evaluation add the measurement themselves and return
            // Success false, so the following add runs only for the counted-series path.
            var result = await EvaluatePreparedMeasurementAsync(@event, prepareInfo, preparedMeasurement, experimentId).ConfigureAwait(false);
            if (!result.Success) continue;
            
            await AddMeasurementToCellAsync(@event, prepareInfo, preparedMeasurement).ConfigureAwait(false);
        }
    }
    
    // ------------------------------------------------------------------
    private async Task<PreparedMeasurementEvaluationResult> EvaluatePreparedMeasurementAsync(ICommunicationObject @event, ExperimentPrepareInfo prepareInfo, MeasurementPrepareInfo preparedMeasurement, Guid experimentId)
    {
        var defaultResult = new PreparedMeasurementEvaluationResult();
        // A default result has Success false, which tells the caller to skip this measurement.
        if (preparedMeasurement.IsAddedToCell)
        {
            return defaultResult;
        }

        // Lower-casing gives a case-insensitive match only if the map keys are stored in lower
        // case; FileName must not be null here.
        var fileName = preparedMeasurement.FileName.ToLowerInvariant();
        // With no count delivered for this field list, the measurement is added at once.
        if (!prepareInfo.NumberOfSeriesToCreateInFieldLists.ContainsKey(fileName))
        {
            _logger.LogInformation(" ### DEFAULT No series to process for fieldList: {FileName}, doing default: send command {AddMeasurementToCell} immediately. MeasurementId:{MeasurementId}, ExperimentId:{ExperimentId}",
                preparedMeasurement.FileName, nameof(AddMeasurementToCell), preparedMeasurement.MeasurementId, experimentId);
            await AddMeasurementToCellAsync(@event, prepareInfo, preparedMeasurement).ConfigureAwait(false);
            return defaultResult;
        }
                    
        var expectedSeriesCount = prepareInfo.NumberOfSeriesToCreateInFieldLists[fileName];
        // A delivered count of zero is handled the same way as a missing entry.
        if (expectedSeriesCount == 0)
        {
            _logger.LogWarning(
                " ### DEFAULT Expected series count for fieldlist:{FlName} is delivered but is zero, this shouldn't be the case! Doing default: send command {AddMeasurementToCell} immediately. MeasurementId:{MeasurementId}, ExperimentId:{ExperimentId}",
                preparedMeasurement.FileName, nameof(AddMeasurementToCell), preparedMeasurement.MeasurementId, experimentId);
            await AddMeasurementToCellAsync(@event, prepareInfo, preparedMeasurement).ConfigureAwait(false);
            return defaultResult;
        }
                    
        // Example: with the map {"fl1.csv": 3} and FileName "FL1.csv", the key "fl1.csv" is found
        // with 3, clients receive Preparing with the text "Series 3 for FL1.csv", and the success
        // result lets the caller add the measurement.
        await _notification.NotifyAsync(new ScriptStartingStateMessage
        {
            MeasurementId = preparedMeasurement.MeasurementId,
            ExperimentCellId = preparedMeasurement.ExperimentCellId,
            ComposerId = preparedMeasurement.ComposerId,
            StartingState = ScriptStartingEnum.Preparing,
            Text = $"Series {expectedSeriesCount} for {preparedMeasurement.FileName}",
        }).ConfigureAwait(false);
        
        // AssignedSeriesCount is always 0 here, and the caller reads only Success.
        return new PreparedMeasurementEvaluationResult(expectedSeriesCount, 0, true);
    }

    // ------------------------------------------------------------------
    private async Task AddMeasurementToCellAsync(ICommunicationObject @event, ExperimentPrepareInfo prepareInfo, MeasurementPrepareInfo preparedMeasurement)
    {
        // The flag is set and saved before the command is sent, so a later check skips this
        // measurement even if command handling fails.
        preparedMeasurement.IsAddedToCell = true;
        await _writer.UpsertAsync(prepareInfo).ConfigureAwait(false);
        await AddMeasurementToCellAsync(@event, preparedMeasurement).ConfigureAwait(false);
    }

    /// <summary>
    /// Builds the command and executes it, using the fields stored when the measurement was
    /// prepared.
    /// </summary>
    private async Task AddMeasurementToCellAsync(ICommunicationObject @event, MeasurementPrepareInfo info)
    {
        // A second restore guard, because this overload is reachable from the three-argument
        // overload as well.
        if (RestoreRunning) return;

        // The command is derived from the event that triggered the check, which may be
        // MeasurementToSeriesAssigned rather than MeasurementPrepared; the measurement fields
        // below overwrite the event's values.
        var cmd = @event.ToCommand<AddMeasurementToCell>(this);
        // Targets the cell aggregate from the MeasurementPrepared event, not the experiment
        // execution.
        cmd.AggregateId = info.ExperimentCellId;
        cmd.CellTag = info.CellTag;
        cmd.ChannelId = info.ChannelId;
        cmd.ComposerId = info.ComposerId;
        cmd.ComposerName = info.ComposerName;
        cmd.CorrelationId = info.CorrelationId;
        cmd.DeviceId = info.DeviceId;
        cmd.ExperimentName = info.ExperimentName;
        cmd.FileName = info.FileName;
        cmd.IsLogfile = info.IsLogfile;
        cmd.MeasurementId = info.MeasurementId;
        cmd.ScriptId = info.ScriptId;
        cmd.CellGroupId = info.CellGroupId;
        cmd.CellGroupName = info.CellGroupName;
        cmd.ExperimentExecutionId = info.ExperimentExecutionId;
        cmd.FieldListId = info.FieldListId;
        cmd.FieldDetailsList = info.FieldDetailsList;
        cmd.StringIntegerMapping = info.StringIntegerMapping;
        cmd.IgnoreConcurrency = true;

        await _addMeasurementCommandHandler.HandleAsync(cmd).ConfigureAwait(false);
    }
}

/// <summary>
/// Outcome of evaluating one prepared measurement; only Success decides whether the check loop adds
/// the measurement.
/// </summary>
public class PreparedMeasurementEvaluationResult
{
    /// <summary>
    /// Leaves both counts at 0 and Success false, which means the measurement was either already
    /// added or handled on a default path.
    /// </summary>
    public PreparedMeasurementEvaluationResult()
    {
    }

    /// <summary>
    /// Built only on the counted-series path, where expectedSeriesCount is non-zero and success is
    /// true.
    /// </summary>
    public PreparedMeasurementEvaluationResult(int expectedSeriesCount, int assignedSeriesCount, bool success)
    {
        ExpectedSeriesCount = expectedSeriesCount;
        AssignedSeriesCount = assignedSeriesCount;
        Success = success;
    }

    public int ExpectedSeriesCount { get; }
    
    public int AssignedSeriesCount { get; }

    public bool Success { get; }
}
