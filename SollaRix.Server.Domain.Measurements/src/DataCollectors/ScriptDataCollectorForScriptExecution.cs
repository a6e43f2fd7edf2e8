/*
 * Collects and exports the output data of one script execution as an actor, with each kind of
 * message routed to its own registered handler. RestoreState loads the shared state from the
 * database: the execution, per-output next line numbers, statistics and output variables. Until
 * that load runs, State throws. The re-export handlers load the script and test cell in a read
 * transaction and tell the OutputManager to write files. Every path that may end the work calls
 * StopIfCompleteAsync, which reports to the parent only once deletion is done, or once the
 * execution is finished with all exports complete and no restart pending.
 */
using System.Threading.Channels;
using Autofac;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors.Monitoring;
using SollaRix.Server.Domain.Measurements.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements.Cross;
using SollaRix.Server.Domain.Measurements.DataCollectors.Messages;
using SollaRix.Server.Domain.Measurements.DataCollectors.Scheduler;
using SollaRix.Server.Domain.Measurements.DataViews.Services;
using SollaRix.Server.Domain.Measurements.Exports;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Domain.Measurements.Streams;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.Utils.Server.Actors;
using SollaRix.Server.Utils.Server.Actors.Scheduling;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Logging;
using NorraVio.Device.Messages.Scripts.Commands;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Domain.Measurements.DataCollectors;

public partial class ScriptDataCollectorForScriptExecution : Actor<ScriptDataCollectorForScriptExecutionMonitoringState>, IStreamDataResultItemSubscriptionTarget
{
    /// <summary>
    /// Key into State.Metrics under which LoadStateFromDatabaseAsync records a line count for each
    /// output.
    /// </summary>
    private const string LineCountMetricName = "LineCount";
    private const string FileSizeEstimationMetricName = "FileSizeEstimation";
    private const string ProgressFileName = "Progress.txt";
    private const string TemperatureControllerRequestFileName = "T-Controller-Request.txt";
    private const string TemperatureControllerCurrentFileName = "T-Controller-State.txt";
    private const string TemperatureControllerCurrentWaitFileName = "T-Controller-State-Wait.txt";

    /// <summary>
    /// Guards the nullable backing field: any handler that reads State before RestoreState or a
    /// repair has run LoadStateFromDatabaseAsync gets this exception instead of working on empty
    /// data.
    /// </summary>
    private ScriptDataCollectorForScriptExecutionState State
    {
        get => _state ?? throw new Exception("State not yet initialized in ScriptDataCollectorForScriptExecution");
        set => _state = value;
    }

    private bool _progressPatchShouldBeSend;
    private readonly ITransactionFactory _transactionFactory;
    private readonly IScriptExecutionRepository _scriptExecutionRepository;
    /// <summary>
    /// Actor that writes the files: it is told to create script and info files and to finish the
    /// output file of this execution.
    /// </summary>
    private readonly OutputManager _outputManager;
    private readonly IScriptExecutionOutputRepository _scriptExecutionOutputRepository;
    private readonly ILogger<ScriptDataCollectorForScriptExecution> _logger;
    /// <summary>
    /// Receives WorkDoneForScriptExecution from StopIfCompleteAsync; its flag is true after
    /// deletion and false after normal completion.
    /// </summary>
    private readonly IScriptDataCollector _parent;
    private readonly INotificationService _notificationService;
    private readonly IScriptExecutionExperimentCrossDomainService _scriptExecutionExperimentCrossDomainService;
    private readonly IScriptExecutionScriptRepository _scriptExecutionScriptRepository;
    private readonly IScriptExecutionTestCellRepository _scriptExecutionTestCellRepository;

    private readonly IScriptExecutionControllerCrossDomainService _scriptExecutionControllerCrossDomainService;
    private readonly IScriptExecutionStreamActor _streamActor;
    private readonly IMeasurementsStatisticsCrossDomainService _statisticsCrossDomainService;
    private readonly Func<IDataViewService> _dataViewServiceFactory;

    /// <summary>
    /// Null until LoadStateFromDatabaseAsync assigns a fresh object; each reload replaces it whole,
    /// dropping earlier outputs and metrics.
    /// </summary>
    private ScriptDataCollectorForScriptExecutionState _state;
    private ScriptExecutionProgressPatchDto? _lastProgressPatch;
    private DateTime _lastPatchSentTime = DateTime.MinValue;

    public ScriptDataCollectorForScriptExecution(
        ITransactionFactory transactionFactory,
        IScriptExecutionRepository scriptExecutionRepository,
        OutputManager outputManager,
        IScriptExecutionOutputRepository scriptExecutionOutputRepository,
        ILogger<ScriptDataCollectorForScriptExecution> logger,
        IScriptDataCollector parent,
        ScriptDataCollectorScheduler scheduler,
        INotificationService notificationService,
        IScriptExecutionExperimentCrossDomainService scriptExecutionExperimentCrossDomainService,
        IScriptExecutionScriptRepository scriptExecutionScriptRepository,
        IScriptExecutionControllerCrossDomainService scriptExecutionControllerCrossDomainService,
        IScriptExecutionStreamActor streamActor,
        IMeasurementsStatisticsCrossDomainService statisticsCrossDomainService,
        Func<IDataViewService> dataViewServiceFactory,
        Guid scriptExecutionId,
        IScriptExecutionTestCellRepository scriptExecutionTestCellRepository) : base(logger.CreateScopedLoggerForScriptExecution<ScriptDataCollectorForScriptExecution>(scriptExecutionId), scheduler)
    {
        _transactionFactory = transactionFactory;
        _scriptExecutionRepository = scriptExecutionRepository;
        _outputManager = outputManager;
        _scriptExecutionOutputRepository = scriptExecutionOutputRepository;
        // The class logs through its own logger, scoped to the same script execution id as the one
        // handed to the base actor.
        _logger = logger.CreateScopedLoggerForScriptExecution<ScriptDataCollectorForScriptExecution>(scriptExecutionId);
        _parent = parent;
        _notificationService = notificationService;
        _scriptExecutionExperimentCrossDomainService = scriptExecutionExperimentCrossDomainService;
        _scriptExecutionScriptRepository = scriptExecutionScriptRepository;
        _scriptExecutionControllerCrossDomainService = scriptExecutionControllerCrossDomainService;
        _streamActor = streamActor;
        _statisticsCrossDomainService = statisticsCrossDomainService;
        _dataViewServiceFactory = dataViewServiceFactory;
        _scriptExecutionTestCellRepository = scriptExecutionTestCellRepository;

        // Both timer messages go to HandleAsync overloads chosen by message type.
        Register<FlushTimer>(HandleAsync);
        Register<FlushLongTimer>(HandleAsync);
        
        Register<ForceReExport>(HandleAsync);
        Register<ReExportInfoFile>(HandleAsync);
        Register<RestoreState>(HandleRestoreAsync);
        Register<CheckLostController>(HandleCheckLostControllerAsync);
        Register<IScriptDataCollector.ForceCancelScriptExecution>(HandleAsync);
        Register<IScriptDataCollector.DeleteByExecutions>(HandleDeleteScriptAsync);
        Register<RestartScriptExecution>(HandleRestartAsync);
        // An internal reset and an external restart request share one handler.
        Register<ResetStateForRestartInternal>(HandleRestartAsync);
        Register<CheckLostScript>(HandleCheckLostScriptAsync);
        
        Register<SingleScriptOnController>(OnMessageAsync);
        Register<StopScriptExecutionManually>(HandleStopManuallyAsync);
        Register<StartQueuedScriptExecutionOnTester>(TaskHandleQueueScriptAsync);
        
        Register<LiveDataCollectorMessage>(HandleAsync);
        Register<EndOfDataCollectorMessage>(HandleEndOfDataAsync);

        Register<IScriptDataCollector.ConfirmErrorsAndWarningScriptExecution>(HandleAsync);

        // Stream items are registered as a batch handler with a batch size of 50, not one message
        // at a time.
        RegisterBatch<StreamDataResultItem>(HandleDataAsync, 50);
        // Registered as a query, so the caller receives the Result<bool> returned by the handler.
        RegisterQuery<RetryPatTesterDataImportDataCollectorMessage, Result<bool>>(HandleAsync);
        MetricsEnabled = true;
    }
     /// <summary>
     /// Returns Ok(true) at once when no output is marked BrokenImport, and no stream is touched
     /// then. Otherwise it stops the stream of each broken output, clears the flag and copies
     /// IgnoreMissingLineNumbers from the command. Only after that are the streams started again
     /// and the progress patch flagged for sending. With three outputs of which one is broken, only
     /// that one is stopped and reset. The result is Ok(true) on both paths.
     /// </summary>
     private async Task<Result<bool>> HandleAsync(RetryPatTesterDataImportDataCollectorMessage command) {
      if (!State.Outputs.Values.Any(i => i.BrokenImport)) {
         return Result.Ok(true);
      }
      // ToArray fixes the set of broken outputs before the loop starts awaiting and clearing their
      // flags.
      foreach (var outputState in State.Outputs.Values.Where(i => i.BrokenImport).ToArray()) {
         await outputState.StopStreamAsync().ConfigureAwait(false);
         outputState.BrokenImport = false;
         outputState.IgnoreMissingLineNumbers = command.IgnoreMissingLineNumbers;
      }
      await StartAllStreamsAsync().ConfigureAwait(false);
      await SetPatchShouldBeSendAsync().ConfigureAwait(false);
      return Result.Ok(true);
   }

    /// <summary>
    /// Logs the failing message object together with the exception.
    /// </summary>
    protected override void OnException(object message, Exception exception) {
        _logger.LogError(exception, "Error in script data collector for script execution {Message}", message);
    }

    /// <summary>
    /// Rewrites every export of the execution under a new file-name prefix, using one read
    /// transaction for all loads. A missing script or test cell throws before any file is
    /// requested, and the transaction is then disposed without commit.
    /// </summary>
    private async Task HandleAsync(ForceReExport c) {
        _logger.LogDebug("Forced check for stop if needed for {ScriptExecutionId}", _state.ScriptExecution.Id);
        var transaction = _transactionFactory.CreateRead();
        try {
            var script = await _scriptExecutionScriptRepository.LoadAsync(_state.ScriptExecution.Id, transaction).ConfigureAwait(false);
            script.ThrowNotFoundForIdIfNull(_state.ScriptExecution.Id);
          
            var testCell = await _scriptExecutionTestCellRepository.LoadAsync(State.ScriptExecution.Id, transaction).ConfigureAwait(false);
            testCell.ThrowNotFoundForIdIfNull(State.ScriptExecution.Id);

            // The prefix carries a local timestamp to the second, so two re-exports in the same
            // second share a prefix.
            var prefix = "reexport_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_";
            await _outputManager.TellAsync(new OutputManager.CreateScriptFile(State.ScriptExecution, script, true, prefix)).ConfigureAwait(false);
            await _outputManager.TellAsync(new OutputManager.CreateInfoFile(State.ScriptExecution, testCell, true, prefix)).ConfigureAwait(false);
            // Every output file is rewritten with the same prefix and the same open transaction,
            // so the commit waits for all of them.
            foreach (var o in _state.Outputs.Values) {
                await RewriteFileAsync(o, prefix, transaction).ConfigureAwait(false);
            }
            // Commit comes before the completion check. Any exception above skips it, and the
            // finally block still disposes the transaction.
            transaction.Commit();
            await StopIfCompleteAsync().ConfigureAwait(false);
        } finally {
            transaction?.Dispose();
        }
    }
    
    /// <summary>
    /// The script is loaded only to prove it exists; only the test cell feeds the new info file.
    /// The transaction is committed before the OutputManager is told, and the null prefix marks
    /// this as a plain rewrite, not a prefixed copy.
    /// </summary>
    private async Task HandleAsync(ReExportInfoFile c) {
        _logger.LogDebug("Reexporting info file for {ScriptExecutionId}", _state.ScriptExecution.Id);
        var transaction = _transactionFactory.CreateRead();
        try {
            var script = await _scriptExecutionScriptRepository.LoadAsync(_state.ScriptExecution.Id, transaction).ConfigureAwait(false);
            script.ThrowNotFoundForIdIfNull(_state.ScriptExecution.Id);
          
            var testCell = await _scriptExecutionTestCellRepository.LoadAsync(State.ScriptExecution.Id, transaction).ConfigureAwait(false);
            testCell.ThrowNotFoundForIdIfNull(State.ScriptExecution.Id);

            transaction.Commit();
            await _outputManager.TellAsync(new OutputManager.CreateInfoFile(State.ScriptExecution, testCell, true, null)).ConfigureAwait(false);
            await StopIfCompleteAsync().ConfigureAwait(false);
        } finally {
            transaction?.Dispose();
        }
    }

    /// <summary>
    /// The database load must come first, because every later step reads State. Notifications for
    /// the script execution and for its experiment go out before the exported files are rewritten.
    /// </summary>
    private async Task HandleRestoreAsync(RestoreState restoreState) {
        _logger.LogDebug("Loading state for {ScriptExecutionId}", restoreState.ScriptExecutionId);
        await LoadStateFromDatabaseAsync(restoreState.ScriptExecutionId).ConfigureAwait(false);
        await CreateExperimentProgressPatchAsync().ConfigureAwait(false);
        await _notificationService.NotifyAsync([new NotificationObject("ScriptExecution", restoreState.ScriptExecutionId, "Created or restored state in script data collector")]).ConfigureAwait(false);
        await _notificationService.NotifyAsync([new NotificationObject("Experiment", State.ScriptExecution.Experiment.ExperimentId, "Created or restored state in script data collector")]).ConfigureAwait(false);
        MakeSureNotDeleting();
        await RewriteExportedFilesAsync().ConfigureAwait(false);
        _logger.LogDebug("Loaded state for {ScriptExecutionId}", State.ScriptExecution.ToReferenceString());
    }

    /// <summary>
    /// Rebuilds State from the database without the notifications and file rewrites that a restore
    /// performs.
    /// </summary>
    private async Task RepairStateAsync(Guid scriptExecutionId) {
        _logger.LogWarning("Repairing state for script execution {ScriptExecutionId}", scriptExecutionId);
        await LoadStateFromDatabaseAsync(scriptExecutionId).ConfigureAwait(false);
    }

    /// <summary>
    /// Uses a read-write transaction, unlike the re-export handlers. The execution and its outputs
    /// are both loaded before the not-found check, so a missing id still costs the outputs query.
    /// </summary>
    private async Task LoadStateFromDatabaseAsync(Guid scriptExecutionId) {
        var transaction = _transactionFactory.Create();
        try {
            var scriptExecution = await _scriptExecutionRepository.LoadAsync(scriptExecutionId, transaction).ConfigureAwait(false);
            var outputs = await _scriptExecutionOutputRepository.LoadAllByScriptExecutionAsync(scriptExecutionId, transaction).ConfigureAwait(false);
            scriptExecution.ThrowNotFoundForIdIfNull(scriptExecutionId);
            State = new ScriptDataCollectorForScriptExecutionState {
                ScriptExecution = scriptExecution
            };
            var (maxTime, estimatedSize, lineCount) = await GetMaxTAsync(State.ScriptExecution, transaction).ConfigureAwait(false);
            State.ScriptExecution.StatisticsCache.Time = maxTime;
            State.ScriptExecution.StatisticsCache.LineCount = lineCount;
            // The estimate arrives in bytes and is stored in MB; for example 3,145,728 bytes
            // becomes 3.0.
            State.ScriptExecution.StatisticsCache.EstimatedFileSizeInMb = estimatedSize / 1024d / 1024d;
            foreach (var output in outputs) {
                var maxLine = await _scriptExecutionOutputRepository.GetLatestLinesAsync(scriptExecutionId, output.Name, [], transaction).ConfigureAwait(false);
                // The next expected line is one past the newest stored line number, or 0 when the
                // output has no lines. A newest line of 9 gives 10.
                var nextLine = (maxLine?.LineNumber ?? -1) + 1;
                State.Outputs[output.Name] = new ScriptDataCollectorForScriptExecutionOutputState {
                    Output = output,
                    NextExpectedLineNumber = nextLine
                };
                State.Metrics[LineCountMetricName].Add(Math.Max(0, nextLine - 1));
                State.Metrics[LineCountMetricName].ClearHistory();
            }
            // Runs inside the same transaction as the output load, before the commit.
            await LoadOutputVariablesFromDatabaseAsync(scriptExecutionId, transaction).ConfigureAwait(false);
            transaction.Commit();
        } finally {
            transaction?.Dispose();
        }
    }

   
    /// <summary>
    /// Copies every key of the execution's variable file into the statistics cache; listed keys
    /// overwrite existing entries and other keys stay.
    /// </summary>
    private async Task LoadOutputVariablesFromDatabaseAsync(Guid scriptExecutionId, SharedTransaction transaction) {
        var variables = await _scriptExecutionOutputRepository.LoadVariableFileAsync(scriptExecutionId, "Output-Variables.txt", transaction).ConfigureAwait(false);
        foreach (var (k, v) in variables) {
            State.ScriptExecution.StatisticsCache.OutputVariables[k] = v;
        }
    }

    /// <summary>
    /// Reloads the outputs and takes the newest line of each, skipping outputs that have no lines,
    /// then derives three figures from those lines. With no lines at all, each figure is 0.
    /// </summary>
    private async Task<(double maxTime, long estimatedSize, long lineCount)> GetMaxTAsync(ScriptExecution scriptExecution, SharedTransaction transaction) {
        var outputs = await _scriptExecutionOutputRepository.LoadAllByScriptExecutionAsync(scriptExecution.Id, transaction).ConfigureAwait(false);
        var lines = new List<ScriptExecutionOutputLine>();
        foreach (var o in outputs) {
            var latest = await _scriptExecutionOutputRepository.GetLatestLinesAsync(scriptExecution.Id, o.Name, [], transaction).ConfigureAwait(false);
            if (latest != null) {
                lines.Add(latest);
            }
        }
        // Each line's "t" value becomes a double; a missing key turns into an empty string and
        // then takes the default of 0.
        var maxTime = lines.Select(i => i.Values.TryGetValueOrDefault("t", string.Empty).ToDoubleWithDefault(0d)).DefaultIfEmpty(0d).Max();
        // Line numbers start at 0, so LineNumber + 1 is the line count; a newest line of 99 with
        // an estimated 120 bytes per line gives 12,000 bytes.
        var estimatedSize = lines.Select(i => EstimateSizeOfLineInBytes(i.Values) * (i.LineNumber + 1)).DefaultIfEmpty(0L).Sum();
        var lineCount = lines.Select(i => i.LineNumber).DefaultIfEmpty(0L).Sum();
        return (maxTime, estimatedSize, lineCount);
    }

    /// <summary>
    /// Does nothing unless deletion has completed or the execution state is finished. Deletion
    /// takes precedence and reports to the parent without checking exports or restarts.
    /// </summary>
    private async Task StopIfCompleteAsync() {
        if (State.DeletionCompleted) {
            _logger.LogInformation("Collector finished deletion for for {ScriptExecutionId} {ScriptExecution}", State.ScriptExecution.Id, State.ScriptExecution.ToReferenceString());
            await _outputManager.TellAsync(new OutputManager.FinishOutputFile(State.ScriptExecution.Id, null)).ConfigureAwait(false);
            await DrainPendingPatchAsync().ConfigureAwait(false);
            await _parent.TellAsync(new WorkDoneForScriptExecution(State.ScriptExecution.Id, State.ScriptExecution.Experiment.ExperimentId, true)).ConfigureAwait(false);
        } else if (State.ScriptExecution.State.IsFinished()) {
            // Ensure all extra exports are signaled as completed after export
            if (State.Outputs.Values.Any(i => !i.Output.ExportComplete)) {
                // Returns without reporting, so the execution stays open for a later check.
                return;
            }
            // A restart waiting for this stop keeps the collector alive rather than reporting it
            // done.
            if (State.ScriptDataCollectorRestartRequest == ScriptDataCollectorRestartState.WaitingForStopToRestart) {
                return;
            }

            _logger.LogDebug("Collector finished work for for {ScriptExecutionId} {ScriptExecution}", State.ScriptExecution.Id, State.ScriptExecution.ToReferenceString());
            // The output file is finished and the pending patch drained before the parent is told,
            // so WorkDone is sent last.
            await _outputManager.TellAsync(new OutputManager.FinishOutputFile(State.ScriptExecution.Id, null)).ConfigureAwait(false);
            await DrainPendingPatchAsync().ConfigureAwait(false);
            await _parent.TellAsync(new WorkDoneForScriptExecution(State.ScriptExecution.Id, State.ScriptExecution.Experiment.ExperimentId, false)).ConfigureAwait(false);
        }
    }



}
