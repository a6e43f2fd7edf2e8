/*
 * Keeps running export processors in step with export lifecycle events from the StreamExport and
 * ExperimentDefinition aggregates, and mirrors each export's state in an ExportExecution read
 * model keyed by ResponseId. Created events add a not-started row. A start request marks the row
 * started, sends SetStartExport and builds a processor chosen by destination scheme and
 * serialisation. A stop request stops and disposes that processor and sends SetStopExport.
 * Processors report their end through a callback that sends RequestStopExport. While
 * RestoreRunning is set, only the read model changes, and AllReadmodelsLiveAsync later restarts
 * every row that is started but not complete.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.StreamExportDefinitions;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExportComposers;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Streams;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Events;
using MediatR;
using Microsoft.Extensions.Logging;
using Polly.Registry;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.StreamExportExecutions;

public class ExportExecutionSaga : SagaBase
{
    /// <summary>
    /// The reader and writer share one read model; every lookup matches an event's AggregateId
    /// against ResponseId and uses Single, so a missing or duplicated row throws.
    /// </summary>
    private readonly IReadModelReader<ExportExecution> _executingReader;
    private readonly IReadModelWriter<ExportExecution> _executingWriter;

    /// <summary>
    /// The logger and repository factories are invoked once per processor, so each processor gets
    /// its own instances. The subscription factory is passed on uninvoked, so each processor can
    /// create subscriptions itself.
    /// </summary>
    private readonly Func<IStreamPositionRepository> _measurementPositionFactory;
    private readonly Func<IStreamCatchupSubscriptionHandler> _measurementSubscriptionFactory;
    private readonly Func<ILogger<ExportExecutionHttpJsonProcessor>> _httpLoggerFactory;

    private readonly Func<ILogger<ExportExecutionTextLogProcessor>> _logLoggerFactory;

    private readonly Func<ILogger<ExportExecutionTextFileProcessor>> _textFileLoggerFactory;
    private readonly ILogger<ExportExecutionSaga> _logger;

    /// <summary>
    /// Holds the running processor for each export aggregate id. Only
    /// RegisterAndStartExecutionAsync adds entries, and only outside restore or from
    /// AllReadmodelsLiveAsync. Dictionary.Add throws if the same id is started twice without an
    /// intervening stop.
    /// </summary>
    private readonly IDictionary<Guid, IExportExecutionProcessor> _processors =
        new Dictionary<Guid, IExportExecutionProcessor>();

    private readonly Func<IHandleSingleQuery<ExportElcQuery, ExportComposerResponse>> _exportElcComposerQuery;
    private readonly IPolicyRegistry<CommandPolicyEnum> _policyRegistry;

    private readonly IHandleCommand<SetStartExport> _startExportHandler;
    private readonly IHandleCommand<SetStopExport> _stopExportHandler;
    private readonly IHandleCommand<RequestStopExport> _requestStopExportHandler;
    private readonly IHandleCommand<DeleteExport> _deleteExportHandler;

    private readonly Func<IStreamRepository> _streamRepositoryFactory;

    public ExportExecutionSaga(Func<ILogger<ExportExecutionTextLogProcessor>> logLoggerFactory,
        Func<ILogger<ExportExecutionTextFileProcessor>> textFileLoggerFactory,
        Func<ILogger<ExportExecutionHttpJsonProcessor>> httpLoggerFactory,
        Func<IStreamRepository> streamRepositoryFactory,
        IPolicyRegistry<CommandPolicyEnum> policyRegistry,
        ICatchupSubscriptionHandler subscription,
        IAggregatePositionRepository<ExportExecutionSaga> position, ILogger<ExportExecutionSaga> logger,
        IReadModelReader<ExportExecution> executingReader, IReadModelWriter<ExportExecution> executingWriter,
        IHandleCommand<SetStartExport> startExportHandler, IHandleCommand<SetStopExport> stopExportHandler,
        IHandleCommand<RequestStopExport> requestStopExportHandler, IHandleCommand<DeleteExport> deleteExportHandler,
        Func<IHandleSingleQuery<ExportElcQuery, ExportComposerResponse>> exportElcComposerQuery,
        Func<IStreamCatchupSubscriptionHandler> measurementSubscriptionFactory,
        Func<IStreamPositionRepository> measurementPositionFactory,
        IMediator mediator, SagaSettings settings) : base(subscription, logger, mediator, settings)
    {
        _logLoggerFactory = logLoggerFactory;
        _textFileLoggerFactory = textFileLoggerFactory;
        _httpLoggerFactory = httpLoggerFactory;
        _streamRepositoryFactory = streamRepositoryFactory;
        _policyRegistry = policyRegistry;
        _logger = logger;
        _startExportHandler = startExportHandler;
        _stopExportHandler = stopExportHandler;
        _requestStopExportHandler = requestStopExportHandler;
        _deleteExportHandler = deleteExportHandler;
        _exportElcComposerQuery = exportElcComposerQuery;
        _measurementSubscriptionFactory = measurementSubscriptionFactory;
        _measurementPositionFactory = measurementPositionFactory;
        _executingReader = executingReader;
        _executingWriter = executingWriter;

        //Position
        Register<ExportExecutionSaga>(position,
            new ProjectionSettings(
                new List<Type> { typeof(StreamExportAggregate), typeof(ExperimentDefinitionAggregate) },
                typeof(ExportExecutionSaga)));

        //Events Created
        subscription.RegisterEventHandler<StreamMeasurementExportCreated>(HandleAsync);
        subscription.RegisterEventHandler<StreamLogExportCreated>(HandleAsync);

        //Events StopRequested & StartRequested
        subscription.RegisterEventHandler<ExportStopRequested>(HandleAsync);
        subscription.RegisterEventHandler<ExportStartRequested>(HandleAsync);

        //Events Deleted
        subscription.RegisterEventHandler<ExperimentDeleted>(HandleAsync);
        subscription.RegisterEventHandler<ExportDeleted>(HandleAsync);
    }

    private async Task HandleAsync(ExportDeleted @event)
    {
        // Single requires exactly one row for the deleted export and throws before anything is
        // stopped if there is none.
        var export = _executingReader.Get().Single(item => item.ResponseId == @event.AggregateId);

        // The processor is stopped before its row is deleted. This is a no-op when no processor
        // was registered, for example for an export that never started.
        await UnregisterAndStopExecutionAsync(@event.AggregateId).ConfigureAwait(false);
        await _executingWriter.DeleteAsync(export).ConfigureAwait(false);
    }

    private async Task RegisterAndStartExecutionAsync(ExportExecution exportExecution)
    {
        _logger.LogDebug(
            "Registering new ExportProcessor. IsLogfile : {IsLogfile}, Destination: {Destination} ChannelId : {ChannelId}",
            exportExecution.IsLogfile, exportExecution.Destination, exportExecution.ChannelId);

        // Only file+Csv, http(s)+Json and log exports get a processor; any other
        // combination is logged and nothing is registered, so the export stays marked started
        // without running.
        IExportExecutionProcessor? writer = null;
        // Log exports always get the text log processor, whatever their destination or
        // serialisation.
        if (!exportExecution.IsLogfile)
        {
            if (exportExecution.Destination.Scheme == Uri.UriSchemeFile &&
                exportExecution.ExportSerialisation == ExportSerialisationEnum.Csv)
            {
                writer = new ExportExecutionTextFileProcessor(_streamRepositoryFactory(), _textFileLoggerFactory(),
                    exportExecution, _measurementSubscriptionFactory, ExportFinishedCallbackAsync);
            }
            else if (exportExecution.Destination.Scheme == Uri.UriSchemeHttp &&
                     exportExecution.ExportSerialisation == ExportSerialisationEnum.Json)
            {
                // The http and https branches build the same processor; only the scheme test
                // differs.
                writer = new ExportExecutionHttpJsonProcessor(_policyRegistry, _httpLoggerFactory(), exportExecution,
                    _measurementSubscriptionFactory, _measurementPositionFactory(), ExportFinishedCallbackAsync);
            }
            else if (exportExecution.Destination.Scheme == Uri.UriSchemeHttps &&
                     exportExecution.ExportSerialisation == ExportSerialisationEnum.Json)
            {
                writer = new ExportExecutionHttpJsonProcessor(_policyRegistry, _httpLoggerFactory(), exportExecution,
                    _measurementSubscriptionFactory, _measurementPositionFactory(), ExportFinishedCallbackAsync);
            }
            else
            {
                _logger.LogError("No Processor found for selected Destination Schema or SerialisationType");
            }
        }
        else
        {
            writer = new ExportExecutionTextLogProcessor(_logLoggerFactory(), exportExecution,
                _measurementSubscriptionFactory, _exportElcComposerQuery, ExportFinishedCallbackAsync);
        }

        if (writer != null)
        {
            // The entry is added before StartAsync, so it is present even if starting throws, and
            // a later stop, delete or dispose still reaches and disposes it.
            _processors.Add(exportExecution.ResponseId, writer);
            _logger.LogInformation(
                "Starting ExportProcessor. IsLogfile : {IsLogfile}, Destination: {Destination} ChannelId : {ChannelId}",
                exportExecution.IsLogfile, exportExecution.Destination, exportExecution.ChannelId);

            await writer.StartAsync(-1L).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Called by a processor when it finishes or fails. It only sends RequestStopExport;
    /// _processors is changed only by the ExportStopRequested, ExportDeleted and dispose paths.
    /// </summary>
    private Task ExportFinishedCallbackAsync(ExportExecution exportExecution, bool executionSuccessful,
        string stopMessage)
    {
        var cmd = this.ToNewCommand<RequestStopExport>();
        cmd.AggregateId = exportExecution.ResponseId;
        // executionSuccessful becomes IsComplete, which decides whether AllReadmodelsLiveAsync
        // would consider the row for a restart.
        cmd.IsComplete = executionSuccessful;
        cmd.IgnoreConcurrency = true;
        cmd.StopMessage = stopMessage;
        return _requestStopExportHandler.HandleAsync(cmd);
    }

    /// <summary>
    /// Stops and then disposes a processor, and removes it from the table last. An unknown id
    /// returns quietly, so callers need not check first. If StopAsync or DisposeAsync throws, the
    /// entry stays in the table.
    /// </summary>
    private async Task UnregisterAndStopExecutionAsync(Guid exportExecutionId)
    {
        if (!_processors.ContainsKey(exportExecutionId))
        {
            return;
        }

        var processor = _processors[exportExecutionId];
        await processor.StopAsync().ConfigureAwait(false);
        await processor.DisposeAsync().ConfigureAwait(false);
        _processors.Remove(exportExecutionId);
    }


    private Task HandleAsync(StreamMeasurementExportCreated @event)
    {
        _logger.LogDebug("Adding StreamMeasurementExport to ExportExecution {AggregateId}", @event.AggregateId);

        // Upserts a fresh row that is neither started nor complete, so it does not run until an
        // ExportStartRequested event arrives.
        return _executingWriter.UpsertAsync(new ExportExecution(@event.AggregateId, @event.VersionNumber,
            @event.ExportDefinitionId, @event.ExportName, @event.ExperimentId, @event.ExperimentName,
            @event.HardwareReductionEnabled, @event.DeviceId, @event.ChannelId, @event.CellTag, @event.CellGroupId, @event.CellGroupName,
            @event.ExperimentCellId, @event.ComposerName, @event.ComposerId, @event.ScriptId, @event.MeasurementId,
            @event.FieldListId, @event.FileName, @event.DestinationTemplate, @event.Destination,
            @event.ExportSerialisation, false, -1L, false));
    }

    private Task HandleAsync(StreamLogExportCreated @event)
    {
        _logger.LogDebug("Adding StreamLogExport to ExportExecution {AggregateId}", @event.AggregateId);

        // Identical to the measurement handler except for the final constructor argument, which is
        // true here for the log export.
        return _executingWriter.UpsertAsync(new ExportExecution(@event.AggregateId, @event.VersionNumber,
            @event.ExportDefinitionId, @event.ExportName, @event.ExperimentId, @event.ExperimentName,
            @event.HardwareReductionEnabled, @event.DeviceId, @event.ChannelId, @event.CellTag, @event.CellGroupId, @event.CellGroupName,
            @event.ExperimentCellId, @event.ComposerName, @event.ComposerId, @event.ScriptId, @event.MeasurementId,
            @event.FieldListId, @event.FileName, @event.DestinationTemplate, @event.Destination,
            @event.ExportSerialisation, false, -1L, true));
    }

    private async Task HandleAsync(ExportStopRequested @event)
    {
        _logger.LogDebug("Stopping Export AggregateId {AggregateId}", @event.AggregateId);

        // Read before the restore check, so a missing row throws even during replay.
        var execution = _executingReader.Get().Single(item => item.ResponseId == @event.AggregateId);

        // While RestoreRunning is set, no processor is touched and no command is sent; only the
        // read model below is rebuilt.
        if (!RestoreRunning)
        {
            await UnregisterAndStopExecutionAsync(@event.AggregateId).ConfigureAwait(false);

            var cmd = @event.ToCommand<SetStopExport>(this);
            cmd.AggregateId = @event.AggregateId;
            cmd.IsExportComplete = @event.IsComplete;
            cmd.StopMessage = @event.StopMessage;
            cmd.IgnoreConcurrency = true;
            await _stopExportHandler.HandleAsync(cmd).ConfigureAwait(false);
        }

        // Always clearing IsStarted means a stopped export is never restarted by
        // AllReadmodelsLiveAsync, whether or not it completed.
        execution.IsStarted = false;
        execution.VersionNumber = @event.VersionNumber;
        execution.StopMessage = @event.StopMessage;
        execution.IsComplete = @event.IsComplete;
        await _executingWriter.UpsertAsync(execution).ConfigureAwait(false);
    }

    private async Task HandleAsync(ExportStartRequested @event)
    {
        _logger.LogDebug("Starting Export AggregateId {AggregateId}", @event.AggregateId);

        // The row is saved as started before any command or processor. During replay that saved
        // flag is what lets AllReadmodelsLiveAsync start the processor later.
        var execution = _executingReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        execution.IsStarted = true;
        execution.StartMeasurementVersionNumber = @event.StartMeasurementVersionNumber;
        execution.VersionNumber = @event.VersionNumber;
        await _executingWriter.UpsertAsync(execution).ConfigureAwait(false);

        if (!RestoreRunning)
        {
            // Outside restore, SetStartExport is sent first and the processor is started
            // afterwards. If the command throws, no processor is created, though the row already
            // says started.
            var cmd = @event.ToCommand<SetStartExport>(this);
            cmd.AggregateId = execution.ResponseId;
            cmd.IgnoreConcurrency = true;
            await _startExportHandler.HandleAsync(cmd).ConfigureAwait(false);

            await RegisterAndStartExecutionAsync(execution).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Runs once the read models are live. It starts a processor for each row left started and
    /// incomplete by replay. For example, a row with IsStarted true and IsComplete false is
    /// restarted, while a stopped row with IsStarted false is not.
    /// </summary>
    public override async Task AllReadmodelsLiveAsync()
    {
        try
        {
            // Any exception is caught and logged below. A failure on one row ends the loop, so
            // later rows are not started and base.AllReadmodelsLiveAsync is skipped.
            foreach (var item in _executingReader.Get().Where(item => item.IsStarted && !item.IsComplete))
            {
                await RegisterAndStartExecutionAsync(item).ConfigureAwait(false);
            }

            await base.AllReadmodelsLiveAsync().ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error in AllReadmodelsLiveAsync ExportExecutionSaga");
        }
    }

    private async Task HandleAsync(ExperimentDeleted @event)
    {
        // Selects every export row of the deleted experiment; when none match, no command is sent.
        var exports = _executingReader.Get().Where(item => item.ExperimentId == @event.AggregateId);

        foreach (var export in exports)
        {
            // Only a DeleteExport command is sent for each export, carrying the experiment event's
            // CorrelationId. Processors and rows are not touched here.
            await _deleteExportHandler.HandleAsync(new DeleteExport
            {
                AggregateId = export.ResponseId, CorrelationId = @event.CorrelationId, IgnoreConcurrency = true
            }).ConfigureAwait(false);
        }
    }

    protected override async ValueTask DisposeAsync(bool disposing)
    {
        // The keys are copied first, because UnregisterAndStopExecutionAsync removes entries and
        // would otherwise change the dictionary while it is being enumerated.
        var keys = _processors.Keys.ToList();

        foreach (var key in keys)
        {
            await UnregisterAndStopExecutionAsync(key).ConfigureAwait(false);
        }

        // The base is disposed only after every processor has been stopped and disposed.
        await base.DisposeAsync(disposing).ConfigureAwait(false);
    }
}
