/*
 * Coordinates one child collector per script execution. The children live in a concurrent
 * dictionary that holds, for each execution id, the child and the last public state that child
 * reported. Every incoming message is either routed to the matching child or broadcast to all
 * children. When no child exists, the handler may spawn one, touch the database directly, or log
 * and drop the message. Two interval timers post flush messages back to this actor every 2 and 30
 * seconds. The 2-second flush also drives start scheduling: per test cell, the lowest-positioned
 * execution queued on the tester starts once no other execution in that cell is active. Startup
 * initialization rebuilds children for running or not-yet-exported executions and then posts
 * lost-controller checks and pending deletions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using SollaRix.Server.Commands;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors.Monitoring;
using SollaRix.Server.Domain.Measurements.Cross;
using SollaRix.Server.Domain.Measurements.DataCollectors.Dtos;
using SollaRix.Server.Domain.Measurements.DataCollectors.Messages;
using SollaRix.Server.Domain.Measurements.Exports;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.Utils.Server.Actors;
using SollaRix.Server.Utils.Server.Database;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Domain.Measurements.DataCollectors
{
    /// <summary>
    /// Also serves as the query handler for both monitoring queries. Those queries are routed into
    /// this actor through AskAsync at the end of the class.
    /// </summary>
    public class ScriptDataCollector:Actor<object?>, IScriptDataCollector, 
        ISingleQueryHandler<GetExecutionDataCollectorMonitoringState, ScriptDataCollectorForScriptExecutionMonitoringState>,
        ISingleQueryHandler<GetCollectorStateOverview, CollectorStateOverviewDto>
    {
        /// <summary>
        /// Keyed by script execution id. An entry's PublicState stays null from spawn until the
        /// child first sends TakeMyDataColletorState. While any entry is null, IsAnyInitializing is
        /// true and TryStartNextScriptExecutionAsync starts nothing.
        /// </summary>
        private readonly ConcurrentDictionary<Guid,CollectorValue> _collectors = new ();
        
        /// <summary>
        /// Subscription that posts FlushTimer every 2 seconds; disposed in OnDispose.
        /// </summary>
        private readonly IDisposable _timerDisposable;
        /// <summary>
        /// Subscription that posts FlushLongTimer every 30 seconds; disposed in OnDispose.
        /// </summary>
        private readonly IDisposable _longTimerDisposable;
        private readonly ITransactionFactory _transactionFactory;
        private readonly IScriptExecutionRepository _scriptExecutionRepository;
        private readonly IScriptExecutionOutputRepository _scriptExecutionOutputRepository;
        private readonly Microsoft.Extensions.Logging.ILogger<ScriptDataCollector> _logger;
        private readonly IScriptExecutionExperimentCrossDomainService _scriptExecutionExperimentCrossDomainService;
        private readonly IScriptExecutionControllerCrossDomainService _scriptExecutionControllerCrossDomainService;
        private readonly INotificationService _notificationService;
        /// <summary>
        /// Builds a new child collector for a given script execution id. It is only called from
        /// FindOrSpawnCollectorAsync, which also registers the child and sends it RestoreState.
        /// </summary>
        private readonly Func<Guid,ScriptDataCollectorForScriptExecution> _collectorFactory;
        /// <summary>
        /// Invoked anew on every use rather than stored once, so each call site gets its service
        /// from the factory.
        /// </summary>
        private readonly Func<IScriptExecutionService> _scriptExecutionServiceFactory;
        private readonly OutputManager _outputManager;

        public Utils.Common.Metrics.MetricsCollector DataMetrics { get;  } = new Utils.Common.Metrics.MetricsCollector();
        public ScriptDataCollector(
            ITransactionFactory transactionFactory, 
            IScriptExecutionRepository scriptExecutionRepository, 
            IScriptExecutionOutputRepository scriptExecutionOutputRepository,
            Microsoft.Extensions.Logging.ILogger<ScriptDataCollector> logger,
            IScriptExecutionExperimentCrossDomainService scriptExecutionExperimentCrossDomainService,
            IScriptExecutionControllerCrossDomainService scriptExecutionControllerCrossDomainService,
            INotificationService notificationService,
            Func<Guid,ScriptDataCollectorForScriptExecution> collectorFactory,
            Func<IScriptExecutionService> scriptExecutionServiceFactory,
            OutputManager outputManager) : base(logger, null)
        {
            _transactionFactory = transactionFactory;
            _scriptExecutionRepository = scriptExecutionRepository;
            _scriptExecutionOutputRepository = scriptExecutionOutputRepository;
            _logger = logger;
            _scriptExecutionExperimentCrossDomainService = scriptExecutionExperimentCrossDomainService;
            _scriptExecutionControllerCrossDomainService = scriptExecutionControllerCrossDomainService;
            _notificationService = notificationService;
            _collectorFactory = collectorFactory;
            _scriptExecutionServiceFactory = scriptExecutionServiceFactory;
            _outputManager = outputManager;
            // Each registration binds a message type to its handler on the base actor.
            // RegisterQuery handlers return a reply to the asker, while Register handlers return
            // nothing.
            Register<RestartScriptExecution>(HandleAsync);
            RegisterQuery<StartExperimentMessage, Utils.Common.Results.Result<Guid[]>>(HandleAsync);
            RegisterQuery<StartSingleExecutableMessage, Utils.Common.Results.Result<Guid>>(HandleAsync);
            Register<StartExecutablesMessage>(HandleAsync);
            Register<StopScriptExecutionManually>(HandleAsync);
            Register<WorkDoneForScriptExecution>(HandleAsync);
            Register<InitializeScriptExecutionDataCollector>(HandleAsync);
            Register<IScriptDataCollector.ReexportScriptExecutionExportsMessage>(HandleAsync);
            Register<IScriptDataCollector.ReexportScriptExecutionInfoFile>(HandleAsync);
            Register<IScriptDataCollector.ConfirmErrorsAndWarningScriptExecution>(HandleAsync);
            Register<IScriptDataCollector.ForceCancelScriptExecution>(HandleAsync);
            Register<EndOfDataCollectorMessage>(HandleAsync);
            Register<DataCollectorMessage>(HandleAsync);
            Register<SingleScriptOnController>(HandleAsync);
            Register<AllScriptsOnControllerMessage>(HandleAsync);
            Register<ControllerUpMessage>(HandleAsync);
            Register<IScriptDataCollector.DeleteByExecutions>(HandleAsync);
            Register<FlushTimer>(HandleAsync);
            Register<FlushLongTimer>(HandleAsync);
            Register<CheckLostController>(HandleCheckLostControllerAsync);
            Register<TakeMyDataColletorState>(HandleTakeMyDataColletorStateAsync);
            Register<CancelSuccessorScriptExecutions>(HandleCancelSuccessorScriptExecutionsAsync);
            RegisterQuery<GetCollectorStateOverview, CollectorStateOverviewDto>(HandleGetDebugInformationAsync);
            RegisterQuery<GetExecutionDataCollectorMonitoringState, ScriptDataCollectorForScriptExecutionMonitoringState>(HandleGetDebugInformationAsync);
            RegisterQuery<RetryPatTesterDataImportDataCollectorMessage, Utils.Common.Results.Result<bool>>(HandleAsync);
            // The timer callback does no work itself. It only posts a message, so the flush runs
            // as a regular message of this actor, and SubscribeResult logs any failure to post.
            _timerDisposable = Observable.Interval(TimeSpan.FromMilliseconds(2000))
                .SelectTryAsync(async _ =>
                {
                    await TellAsync(new FlushTimer()).ConfigureAwait(false);
                })
                .SubscribeResult(_logger, "Send flush timer");
            _longTimerDisposable = Observable.Interval(TimeSpan.FromSeconds(30))
                .SelectTryAsync(async _ =>
                {
                    await TellAsync(new FlushLongTimer()).ConfigureAwait(false);
                })
                .SubscribeResult(_logger, "Send flush long timer");
        }

        /// <summary>
        /// Stores a child's latest public state and detects the transition into a finished state. A
        /// finished execution may free its test cell, so only that cell is rescheduled. Reports for
        /// ids without an entry, such as after WorkDone removed it, are ignored.
        /// </summary>
        private async Task HandleTakeMyDataColletorStateAsync(TakeMyDataColletorState arg)
        {
            var id = arg.PublicState.Info.ScriptExecutionId;
            if (_collectors.TryGetValue(id, out var collectorValue))
            {
                // Both comparisons are on nullable bools. If the previous state or its Patch is
                // null, the left side is false, so a child's first report never counts as
                // "finished now". Example: previous Running, new Finished gives true; previous
                // null, new Finished gives false.
                var finishedNow = collectorValue.PublicState?.Patch?.State.IsFinished() == false
                                  && arg.PublicState.Patch?.State.IsFinished() == true;
                _collectors[id].PublicState = arg.PublicState;
                if (finishedNow)
                {
                    // The scope is restricted to this execution's test cell, so the next queued
                    // execution there can start without waiting for the 2-second flush.
                    await TryStartNextScriptExecutionAsync(arg.PublicState.Info.TestCellId).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Answers the per-execution monitoring query by asking the child to build its state. It
        /// throws when no child is registered for the id, and that exception reaches the asker.
        /// </summary>
        private async Task<ScriptDataCollectorForScriptExecutionMonitoringState> HandleGetDebugInformationAsync(GetExecutionDataCollectorMonitoringState arg)
        {
            if (_collectors.TryGetValue(arg.ScriptExecutionId, out var collectorValue))
            {
                return await collectorValue.Collector.GenerateMonitoringStateAsync().ConfigureAwait(false);
            }
            
            throw new Exception($"Not execution data collector found for {arg.ScriptExecutionId}");
        }
        

        /// <summary>
        /// A manual stop is forwarded unchanged to the child. Without a child it is only logged,
        /// and nothing is written to the database.
        /// </summary>
        private Task HandleAsync(StopScriptExecutionManually arg)
        {
            if (_collectors.TryGetValue(arg.ScriptExecutionId, out var collectorValue))
            {
                return collectorValue.Collector.TellAsync(arg);
            }
            
            _logger.LogError("Got message to stop script execution {ScripExecutionId} but the collector is missing", arg.ScriptExecutionId);
            return Task.CompletedTask;
            
        }

        /// <summary>
        /// Loads the experiment's executable scripts in a short transaction and commits before
        /// starting any of them. Each start then opens its own transaction. Empty or null filters
        /// mean no filtering, and the two filters combine as AND. The result holds only ids of
        /// newly created executions; scripts that already had an execution are skipped silently.
        /// </summary>
        private async Task<Utils.Common.Results.Result<Guid[]>> HandleAsync(StartExperimentMessage message)
        {
            using var transaction = _transactionFactory.Create();
            var executableScripts = await _scriptExecutionExperimentCrossDomainService.GetExecutableAsync(message.ExperimentId, transaction).ConfigureAwait(false);

            transaction.Commit();
            
            if (message.CellGroupsFilter?.Any() == true)
            {
                executableScripts = executableScripts.Where(i => message.CellGroupsFilter.Contains(i.Experiment.ExperimentCellGroupId)).ToArray();
            }
            
            if (message.TestCellFilter?.Any() == true)
            {
                executableScripts = executableScripts.Where(i => message.TestCellFilter.Contains(i.TestCell.Reference.TestCellId)).ToArray();
            }
            
            var ids = new List<Guid>();
            // Scripts are started one after another inside this single message. A large experiment
            // therefore keeps this handler busy until every start has finished.
            foreach (var executableScript in executableScripts)
            {
                var scriptExecutionId = await StartExecutableAsync(executableScript).ConfigureAwait(false);
                if (scriptExecutionId != null)
                {
                    ids.Add(scriptExecutionId.Value);
                }
                
            }
            
            return Utils.Common.Results.Result.Ok(ids.ToArray());
        }

        /// <summary>
        /// Starts one script per message and posts the remainder back to itself without awaiting.
        /// Other messages can then be handled between starts. Example: three scripts start #1 and
        /// post [#2,#3]; then #2 is started and [#3] posted; then #3 and [] are handled; the empty
        /// array ends the chain.
        /// </summary>
        private async Task HandleAsync(StartExecutablesMessage message)
        {
            if (message.ExecutableScripts.Length == 0)
            {
                return;
            }
            
            var first = message.ExecutableScripts.First();
            _ = await StartExecutableAsync(first).ConfigureAwait(false);

            // The range slice copies the remaining elements into a new array. DoNotWait only logs
            // a posting failure, so the remaining scripts are not retried.
            TellAsync(new StartExecutablesMessage(message.ExecutableScripts[1..])).DoNotWait(_logger, "start rest of executables");
        }
        
        /// <summary>
        /// Translates the null "already exists" outcome of StartExecutableAsync into a failed
        /// Result for the asker.
        /// </summary>
        private async Task<Utils.Common.Results.Result<Guid>> HandleAsync(StartSingleExecutableMessage message)
        {
            var scriptExecutionId = await StartExecutableAsync(message.ExecutableScript).ConfigureAwait(false);
            if (scriptExecutionId is null)
            {
                return Utils.Common.Results.Result.Fail<Guid>("Failed to start the selected executable.");
            }

            return Utils.Common.Results.Result.Ok(scriptExecutionId.Value);
        }
        
        /// <summary>
        /// Creates the script execution for one executable in its own committed transaction. It
        /// then spawns and initializes a child, and only after that sends the creation
        /// notifications. It returns null when the service created nothing. It throws if a child is
        /// already registered for the new id, because a freshly created id should have none.
        /// </summary>
        private async Task<Guid?> StartExecutableAsync(Executables.ExecutableScript first)
        {
            using var transaction = _transactionFactory.Create();
            var (newScriptExecutions,notifications) = await _scriptExecutionServiceFactory().CreateScriptExecutionsAsync(new[] { first }, transaction).ConfigureAwait(false);

            transaction.Commit();
            
            // The service is given a single executable, so at most the first created execution is
            // relevant here.
            var newScriptExecution = newScriptExecutions.FirstOrDefault();
            if (newScriptExecution is null)
            {
                //This means it was already existing, we need to do nothing here and allow rerun
                return null;
            }

            if (_collectors.ContainsKey(newScriptExecution.Id))
            {
                throw new Exception($"Collector strangely already exists for {newScriptExecution.Id}");
            }

            // With forDeletion false, the new child receives RestoreState and then
            // CheckLostController with the current controller ids from the database.
            await CreateRegisterAndInitializeNewCollectorAsync(newScriptExecution.Id, false).ConfigureAwait(false);
            
            await _notificationService.NotifyAsync(notifications).ConfigureAwait(false);
            
            return newScriptExecution.Id;

        }

        /// <summary>
        /// Called when a child has completed all its work. The child is removed from the map and
        /// disposed first, then the owning experiment gets a chance to complete a pending deletion.
        /// The experiment check and notification run even when no child was registered for the id.
        /// </summary>
        private async Task HandleAsync(WorkDoneForScriptExecution workDone)
        {
            _logger.LogDebug("Removing data collector for {ScriptExecutionId} due to done work", workDone.ScriptExecutionId);
            if (_collectors.ContainsKey(workDone.ScriptExecutionId))
            {
                var colValue = _collectors[workDone.ScriptExecutionId];
                // Removal failure is only logged. The child is still disposed, so a failed remove
                // would leave a disposed child in the map.
                if (!_collectors.Remove(workDone.ScriptExecutionId, out _))
                {
                    _logger.LogError("Failed to remove data collector for {ScriptExecutionId}", workDone.ScriptExecutionId);
                }
                colValue.Collector.Dispose();
            }

            var notifications = new List<NotificationObject?>();
            
            using var transaction = _transactionFactory.Create();
            
            // AddResultToAsync appends the returned notifications to the local list, so all of
            // them are sent in one NotifyAsync after commit.
            await TryDeleteExperimentIfDeletingAsync(workDone.ExperimentId, transaction).AddResultToAsync(notifications).ConfigureAwait(false);
            
            transaction.Commit();

            await _notificationService.NotifyAsync(notifications).ConfigureAwait(false);
        }

        /// <summary>
        /// Reads every execution of the experiment. Only when all are finished, which includes the
        /// empty case, does it add a notification. The actual delete is requested only when no
        /// executions remain at all. Example: two finished executions yield a notification but no
        /// delete call; zero executions yield both.
        /// </summary>
        private async Task<IList<NotificationObject?>> TryDeleteExperimentIfDeletingAsync(Guid experimentId, SharedTransaction transaction)
        {
            var notifications = new List<NotificationObject?>();
            var existingScriptExecutionsForDeletedExperiments = await _scriptExecutionRepository.LoadAllByExperimentIdsAsync(new []{experimentId}, transaction).ConfigureAwait(false);
            if (existingScriptExecutionsForDeletedExperiments.All(e => e.State.IsFinished()))
            {
                if (existingScriptExecutionsForDeletedExperiments.Length == 0)
                {
                    // Runs outside the shared transaction, because the cross-domain call is not
                    // given one.
                    await _scriptExecutionExperimentCrossDomainService.DeleteExperimentIfAlreadyRequestedAsync(experimentId).ConfigureAwait(false);
                }

                notifications.Add(new NotificationObject("Experiment", null, $"Final delete of experiment"));
            }

            return notifications;
        }

        /// <summary>
        /// Posted to trigger the startup scan in the handler below.
        /// </summary>
        public record InitializeScriptExecutionDataCollector:IScriptExecutionDataCollectorMessage;

        /// <summary>
        /// Rebuilds collector state after a restart. It reads running executions, executions that
        /// still have unexported outputs, and pending deletions, all within one transaction. After
        /// commit it spawns children for the executions to keep, then posts a controller check and
        /// the deletions. Executions marked for deletion never get a normal child here;
        /// DeleteByExecutions spawns them for deletion instead.
        /// </summary>
        private async Task HandleAsync(InitializeScriptExecutionDataCollector c)
        {
            using var transaction = _transactionFactory.Create();

            var runningScriptExecutions = await _scriptExecutionRepository.LoadAllRunningAsync(transaction).ConfigureAwait(false);
            _logger.LogInformation("On data collector initialization found still running scrip executions({Count}): {Ids}", 
                runningScriptExecutions.Length,
                runningScriptExecutions.Select(i=>i.Id.ToString()).JoinByComma());

            var notExportedOutputs = await _scriptExecutionOutputRepository
                .LoadAllNotExportedAsync(transaction)
                .ConfigureAwait(false);
            
            _logger.LogInformation("On data collector initialization found not yet exported outputs ({Count}) of which {CountNotImported} are not completely imported",
                notExportedOutputs.Length,
                notExportedOutputs.Count(i=>i.ImportState == ScriptExecutionOutputImportState.InProgress)
                );

            // Ids are de-duplicated and those already among the running executions are excluded,
            // so each execution is loaded once.
            var additionalNotExportedScriptExecutions = await _scriptExecutionRepository.LoadAllAsync(
                notExportedOutputs.Select(i => i.ScriptExecutionId)
                    .Distinct()
                    .Where(i => runningScriptExecutions.All(e => e.Id != i)).ToArray(),
                transaction
            ).ConfigureAwait(false);
            
            _logger.LogInformation("On data collector initialization found script executions with not yet exported outputs({Count})", additionalNotExportedScriptExecutions.Length);
            
            var experimentIds = await _scriptExecutionExperimentCrossDomainService.GetExperimentIdsMarkedForDeletionAsync(transaction).ConfigureAwait(false);
            _logger.LogInformation("On data collector initialization found experiments for deletion({Count})", experimentIds.Length);
            
            foreach (var experimentId in experimentIds)
            {
                _logger.LogInformation("On data collector initialization checking experiments {ExperimentId}", experimentId);
                await TryDeleteExperimentIfDeletingAsync(experimentId, transaction).ConfigureAwait(false);
            }

            // Collects every execution belonging to experiments marked for deletion. These are
            // merged below with executions whose own deletion is pending.
            var scriptExecutionIdsToDelete = await _scriptExecutionServiceFactory().ListScriptExecutionByExperimentIdsAsync(experimentIds, transaction).ConfigureAwait(false);
            _logger.LogInformation("On data collector initialization found script executions for deletion based on the experiments({Count})", scriptExecutionIdsToDelete.Count);
            
            var scriptExecutionsDeletionRequested = await _scriptExecutionRepository.LoadAllNotYetDeletedAsync(transaction).ConfigureAwait(false);

            _logger.LogInformation("On data collector initialization found script executions for deletion({Count})", scriptExecutionsDeletionRequested.Length);

            transaction.Commit();

            // Union of both deletion sources. Distinct avoids deleting the same execution twice
            // when it is pending on its own and also belongs to a deleted experiment.
            var scriptExecutionsToDelete = scriptExecutionsDeletionRequested.Select(i => i.Id)
                .Concat(scriptExecutionIdsToDelete).Distinct().ToArray();
            
            // Running plus unexported executions, minus anything scheduled for deletion. The two
            // input sets are disjoint by construction above, so no id appears twice.
            foreach (var id in runningScriptExecutions
                .Select(i=>i.Id).Concat(additionalNotExportedScriptExecutions.Select(i=>i.Id))
                .Except(scriptExecutionsToDelete))
            {
                _ = await CreateRegisterAndInitializeNewCollectorAsync(id, false).ConfigureAwait(false);
            }
            
            // Posted after the children are registered, so the broadcast in
            // HandleCheckLostControllerAsync reaches all of them.
            await TellAsync(new CheckLostController()).ConfigureAwait(false);
            
            // The experiment ids are passed along so the deletion handler re-runs the experiment
            // completion check after the children have been spawned.
            await TellAsync(new IScriptDataCollector.DeleteByExecutions(scriptExecutionsToDelete, experimentIds)).ConfigureAwait(false);
        }

        /// <summary>
        /// Ensures a registered child exists and primes it. For deletion it sends that child a
        /// single-id DeleteByExecutions; otherwise it sends the controller ids known in the
        /// database so the child can detect a controller that no longer exists. If the child
        /// already existed, it is reused and still receives the priming message.
        /// </summary>
        private async Task<ScriptDataCollectorForScriptExecution> CreateRegisterAndInitializeNewCollectorAsync(Guid scriptExecutionId, bool forDeletion)
        {
            var collector = await FindOrSpawnCollectorAsync(scriptExecutionId).ConfigureAwait(false);
            
            if (forDeletion)
            {
                await collector.TellAsync(new IScriptDataCollector.DeleteByExecutions(new []{scriptExecutionId}, Array.Empty<Guid>())).ConfigureAwait(false);
            }
            else
            {
                var controllerIds = await _scriptExecutionControllerCrossDomainService.GetAllControllerIdsFromDatabaseAsync().ConfigureAwait(false);
                
                await collector.TellAsync(new ScriptDataCollectorForScriptExecution.CheckLostController(controllerIds)).ConfigureAwait(false);
            }

            return collector;

        }

        /// <summary>
        /// Map entry pairing a child with its last reported public state. Both properties are
        /// mutable, and HandleTakeMyDataColletorStateAsync overwrites PublicState in place.
        /// </summary>
        public record CollectorValue
        {
            public required ScriptDataCollectorForScriptExecution Collector { get; set; }
            public DataCollectorPublicState? PublicState { get; set; }
        }

        /// <summary>
        /// Returns the registered child or creates one. A new child is stored with a null
        /// PublicState before RestoreState is sent. From that moment it counts as initializing and
        /// blocks start scheduling until it reports its state.
        /// </summary>
        private async Task<ScriptDataCollectorForScriptExecution> FindOrSpawnCollectorAsync(Guid scriptExecutionId)
        {
            if (_collectors.TryGetValue(scriptExecutionId, out var collector))
            {
                return collector.Collector;
            }

            var newCollector = _collectorFactory(scriptExecutionId);
            _collectors[scriptExecutionId] = new CollectorValue { Collector = newCollector };
            await newCollector.TellAsync(new ScriptDataCollectorForScriptExecution.RestoreState(scriptExecutionId)).ConfigureAwait(false);
            return newCollector;
        }

        /// <summary>
        /// Re-exports only executions that have no child, spawning a child for each and telling it
        /// to force a re-export. An id that already has a child throws. Ids earlier in the list are
        /// then already processed and later ones are skipped.
        /// </summary>
        private async Task HandleAsync(IScriptDataCollector.ReexportScriptExecutionExportsMessage arg)
        {
            foreach (var scriptExecutionId in arg.ScriptExecutionIds)
            {
                if (_collectors.TryGetValue(scriptExecutionId, out var _))
                {
                    throw new Exception($"Can not reexport for an active running script execution {scriptExecutionId}");
                }
                
                var collector = await CreateRegisterAndInitializeNewCollectorAsync(scriptExecutionId, false).ConfigureAwait(false);
                await collector.TellAsync(new ScriptDataCollectorForScriptExecution.ForceReExport()).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Unlike the export re-export, this works for live executions too. An existing child is
        /// reused; otherwise one is spawned first.
        /// </summary>
        private async Task HandleAsync(IScriptDataCollector.ReexportScriptExecutionInfoFile arg)
        {
            foreach (var scriptExecutionId in arg.ScriptExecutionIds)
            {
                if (_collectors.TryGetValue(scriptExecutionId, out var collector))
                {
                    await collector.Collector.TellAsync(new ScriptDataCollectorForScriptExecution.ReExportInfoFile()).ConfigureAwait(false);
                }
                else
                {
                    var execCollector = await CreateRegisterAndInitializeNewCollectorAsync(scriptExecutionId, false).ConfigureAwait(false);
                    await execCollector.TellAsync(new ScriptDataCollectorForScriptExecution.ReExportInfoFile()).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// With a child, the child handles confirmation. Without one, the statistics cache flags
        /// are cleared directly on the stored execution and an update notification is sent. A
        /// missing execution throws through ThrowNotFoundForIdIfNull.
        /// </summary>
        private async Task HandleAsync(IScriptDataCollector.ConfirmErrorsAndWarningScriptExecution arg)
        {

            if (_collectors.TryGetValue(arg.ScriptExecutionId, out var collector))
            {
                await collector.Collector.TellAsync(arg).ConfigureAwait(false);
            }
            else
            {
                using var transaction = _transactionFactory.Create();
                var exec = await _scriptExecutionRepository.LoadAsync(arg.ScriptExecutionId, transaction).ConfigureAwait(false);
                exec.ThrowNotFoundForIdIfNull(arg.ScriptExecutionId);
                exec.StatisticsCache.HasNotConfirmedErrors = false;
                exec.StatisticsCache.HasNotConfirmedWarnings = false;
                await _scriptExecutionRepository.CreateOrUpdateAsync(exec, transaction).ConfigureAwait(false);
                transaction.Commit();

                await _notificationService.NotifyOnUpdateAsync("ScriptExecution", arg.ScriptExecutionId,
                    "confirmed errors and warnings").ConfigureAwait(false);
            }


        }

        /// <summary>
        /// Forwards to the child. Without a child the cancel is logged and dropped, so nothing is
        /// persisted.
        /// </summary>
        private async Task HandleAsync(IScriptDataCollector.ForceCancelScriptExecution message)
        {
            if (!_collectors.TryGetValue(message.ScriptExecutionId, out var collector))
            {
                _logger.LogError("Got message for script execution {ScripExecutionId} but the collector is missing", message.ScriptExecutionId);
                return;
            }
            
            await collector.Collector.TellAsync(message).ConfigureAwait(false);
        }

        /// <summary>
        /// End-of-data from a controller; forwarded to the child, or logged and dropped when there
        /// is none.
        /// </summary>
        private async Task HandleAsync(EndOfDataCollectorMessage message)
        {
            if (!_collectors.TryGetValue(message.ScriptExecutionId, out var collector))
            {
                _logger.LogError("Got message for script execution {ScripExecutionId} but the collector is missing", message.ScriptExecutionId);
                return;
            }

            await collector.Collector.TellAsync(message).ConfigureAwait(false);
        }

        /// <summary>
        /// Incoming data lines go to the child's queue. Data for unknown executions is logged and
        /// discarded.
        /// </summary>
        private async Task HandleAsync(DataCollectorMessage message)
        {
            if (!_collectors.TryGetValue(message.ScriptExecutionId, out var collector))
            {
                _logger.LogError("Got message for script execution {ScripExecutionId} but the collector is missing", message.ScriptExecutionId);
                return;
            }

            await collector.Collector.TellAsync(message).ConfigureAwait(false);
        }

        /// <summary>
        /// A controller reports one script it holds. An unknown id that still exists in the
        /// database gets a child spawned and then receives the report. An id missing from the
        /// database has no place here: if still running it is aborted on the controller, and its
        /// data is deleted there.
        /// </summary>
        private async Task HandleAsync(SingleScriptOnController message)
        {
            if (!_collectors.TryGetValue(message.ScriptExecution.ScriptExecutionId, out var collector))
            {
                using var transaction = _transactionFactory.Create();
                var scriptExecution = await _scriptExecutionRepository.LoadAsync(message.ScriptExecution.ScriptExecutionId, transaction).ConfigureAwait(false);
                transaction.Commit();
                if (scriptExecution != null)
                {
                    collector = new CollectorValue {Collector = await CreateRegisterAndInitializeNewCollectorAsync(message.ScriptExecution.ScriptExecutionId, false).ConfigureAwait(false)};
                }
                else
                {
                    //This is strange, but it can happen when not all messages are processed before exit.
                    _logger.LogError("Received unknown script execution {ScriptExecutionId} from controller. Requesting a delete",
                        message.ScriptExecution.ScriptExecutionId);
                    // Only a script without an end time is aborted. The 100 ms pause leaves the
                    // controller time to act on the abort before the delete request arrives.
                    if (message.ScriptExecution.EndedOn == null)
                    {
                        await _scriptExecutionControllerCrossDomainService.ExecuteScriptActionOnControllerAsync(
                            new AbortScriptExecutionAction
                            {
                                ControllerId = message.ControllerId,
                                ScriptExecutionId = message.ScriptExecution.ScriptExecutionId,
                                Attempt = message.ScriptExecution.ScriptExecutionAttempt,
                            }
                        ).ConfigureAwait(false);
                        await Task.Delay(100).ConfigureAwait(false);
                    }
                    await _scriptExecutionControllerCrossDomainService.RequestDeleteDataAsync(
                        message.ControllerId,
                        message.ScriptExecution.ScriptExecutionId,
                        message.ScriptExecution.ScriptExecutionAttempt, default
                    ).ConfigureAwait(false);
                    return;
                }
            }
            
            await collector.Collector.TellAsync(message).ConfigureAwait(false);
        }

        /// <summary>
        /// Every child is given the controller's full list of script ids, so each child can check
        /// whether it is missing on that controller. Children on other controllers receive the
        /// message too.
        /// </summary>
        private async Task HandleAsync(AllScriptsOnControllerMessage message)
        {
            foreach (var (id,value) in _collectors)
            {
                await value.Collector.TellAsync(new ScriptDataCollectorForScriptExecution.CheckLostScript(message.ControllerId, message.ScriptExecutionIds)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The controller-up event is accepted, but this handler does nothing with it.
        /// </summary>
        private Task HandleAsync(ControllerUpMessage arg)
        {
            
            return Task.CompletedTask;
        }

        /// <summary>
        /// First completes pending experiment deletions in one transaction and notifies. It then
        /// hands each execution to its child, spawning a child in deletion mode where none exists.
        /// A child spawned this way goes through RestoreState before its delete message.
        /// </summary>
        private async Task HandleAsync(IScriptDataCollector.DeleteByExecutions message)
        {
            var notifications = new List<NotificationObject?>();

            using var transaction = _transactionFactory.Create();

            foreach (var experimentId in message.ExperimentIds)
            {
                await TryDeleteExperimentIfDeletingAsync(experimentId, transaction).AddResultToAsync(notifications).ConfigureAwait(false);
            }
            
            transaction.Commit();
            
            await _notificationService.NotifyAsync(notifications).ConfigureAwait(false);
            
            foreach (var executionsToDeleteId in message.ExecutionIds)
            {
                _logger.LogInformation("Started deleting script execution {ScriptExecutionId}", executionsToDeleteId);
                if (_collectors.TryGetValue(executionsToDeleteId, out var existingCollector))
                {
                    await existingCollector.Collector.TellAsync(new IScriptDataCollector.DeleteByExecutions(new[] { executionsToDeleteId }, Array.Empty<Guid>())).ConfigureAwait(false);
                }
                else
                {
                    await CreateRegisterAndInitializeNewCollectorAsync(executionsToDeleteId, true).ConfigureAwait(false);
                }

            }
        }

        /// <summary>
        /// Restart works on executions without a live child too, because the child is spawned (and
        /// restored) before the restart is forwarded.
        /// </summary>
        private async Task HandleAsync(RestartScriptExecution message)
        {
            var id = message.ScriptExecutionId;
            var collector = await FindOrSpawnCollectorAsync(id).ConfigureAwait(false);
            
            await collector.TellAsync(message).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Runs every 2 seconds. Children with 10 or more queued messages are skipped, so flushes
        /// do not pile up behind a backlog. Afterwards start scheduling runs across all test cells,
        /// and a data-collector update notification is sent.
        /// </summary>
        private async Task HandleAsync(FlushTimer flushTimer)
        {
            foreach (var (_, collectorValue) in _collectors)
            {
                if (collectorValue.Collector.ChannelReader.Count < 10)
                {
                    await collectorValue.Collector.TellAsync(flushTimer).ConfigureAwait(false);
                }
            }
            
            await TryStartNextScriptExecutionAsync().ConfigureAwait(false);
            
            await _notificationService.NotifyOnUpdateAsync("DataCollector", Guid.Empty, $"FlushTimer").ConfigureAwait(false);
        }
        
        /// <summary>
        /// Posted at the end of initialization to make every child compare its controller with the
        /// ones in the database.
        /// </summary>
        public record CheckLostController : IScriptExecutionDataCollectorMessage;
        
        /// <summary>
        /// Reads the controller ids once and sends the same array to every registered child.
        /// </summary>
        private async Task HandleCheckLostControllerAsync(CheckLostController c)
        {
            var allControllerIds = await _scriptExecutionControllerCrossDomainService.GetAllControllerIdsFromDatabaseAsync().ConfigureAwait(false);
            
            foreach (var (_, collectorValue) in _collectors)
            {
                await collectorValue.Collector.TellAsync(new ScriptDataCollectorForScriptExecution.CheckLostController(allControllerIds)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Force-cancels the not-yet-running executions of a test cell after one was canceled.
        /// Selection uses the state range from 0 up to, but not including, RunningPreOpen, and
        /// children still initializing are skipped. The cancels are sent from the highest position
        /// down to the lowest.
        /// </summary>
        private async Task HandleCancelSuccessorScriptExecutionsAsync(CancelSuccessorScriptExecutions message)
        {
            var others = _collectors.Values
                .Where(i=>i.PublicState.HasValue)
                .Where(i => i.PublicState.Value.Info.TestCellId == message.TestCellId)
                .Where(i=>i.PublicState.Value.Patch?.State is >=0 and < ScriptExecutionState.RunningPreOpen)
                .OrderByDescending(i=>i.PublicState!.Value.Info.Position)
                .ToArray();
            
            foreach (var collectorValue in others)
            {
                await collectorValue.Collector.TellAsync(
                    new IScriptDataCollector.ForceCancelScriptExecution(
                        collectorValue.PublicState!.Value.Patch!.ScriptExecutionId,
                        "Predecessor script execution was canceled: " + message.ScriptExecutionId)).ConfigureAwait(false);
            }
        }

        private async Task TryStartNextScriptExecutionAsync(Guid? testCellId = null)
        {
            // Nothing starts while any collector is still initializing. Beyond that, a start is
            // attempted only when at least one known execution waits for its tester.
            if (_collectors.Values.All(c=>c.PublicState.HasValue))
            {
                if (_collectors.Values.Where(i=>i.PublicState.HasValue).Any(i=>i.PublicState!.Value.Patch?.State == ScriptExecutionState.QueuedOnTester))
                {
                    await TryStartNextScriptAsync(testCellId).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Groups executions with known state by test cell, optionally restricted to one cell. In
        /// each group it picks the queued execution with the lowest position. Example: positions 3
        /// and 5 both queued with nothing active, so only 3 is told to start; the 2-second flush
        /// reconsiders 5 after 3 has finished.
        /// </summary>
        private async Task TryStartNextScriptAsync(Guid? testCellId)
        {
            var groups = _collectors.Values
                .Where(i=>i.PublicState.HasValue)
                .Where(i => i.PublicState.Value.Info.TestCellId == testCellId || testCellId == null)
                .GroupBy(i => i.PublicState!.Value.Info.TestCellId);
            
            foreach (var group in groups)
            {
                // Ordering comes before the filter, so FirstOrDefault returns the lowest queued
                // position even if lower positions are in other states.
                var first = group.OrderBy(i=>i.PublicState!.Value.Info.Position).FirstOrDefault(i => i.PublicState!.Value.Patch?.State == ScriptExecutionState.QueuedOnTester);
                if (first != null)
                {
                    // The candidate starts only if no execution in the same cell is active
                    // (queued to, running or paused on the tester), so at most one runs per cell.
                    if (@group.All(i => i.PublicState!.Value.Patch?.State.IsActive() != true))
                    {
                        await first.Collector.TellAsync(
                            new StartQueuedScriptExecutionOnTester(first.PublicState!.Value.Patch!.ScriptExecutionId)).ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>
        /// Runs every 30 seconds. All children receive it regardless of queue length, followed by a
        /// flush check in the output manager.
        /// </summary>
        private async Task HandleAsync(FlushLongTimer flushTimer)
        {
            foreach (var (_, collectorValue) in _collectors)
            {
                await collectorValue.Collector.TellAsync(flushTimer).ConfigureAwait(false);
            }
            
            await _outputManager.TellAsync(new OutputManager.FlushIfNeededCommand()).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Public entry for other code, widened to object? so the base actor's dispatch picks the
        /// registered handler.
        /// </summary>
        public async Task TellAsync(IScriptExecutionDataCollectorMessage message)
        {
            await TellAsync((object?) message).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Only entries whose child has reported state are included, so children still initializing
        /// are absent from the result.
        /// </summary>
        public DataCollectorPublicState[] GetLastProgressPatches()
        {
            return _collectors.Values.Where(i=>i.PublicState != null).Select(i => i.PublicState!.Value).ToArray();
        }

        /// <summary>
        /// Asks through the actor with a fixed 30-second timeout.
        /// </summary>
        public async Task<T> AskAsync<T>(IScriptExecutionDataCollectorMessage<T> message)
        {
            return await this.AskAsync<IScriptExecutionDataCollectorMessage<T>, T>(message, TimeSpan.FromSeconds(30)).ConfigureAwait(false);
        }


        
        /// <summary>
        /// True while any child has been spawned but has not yet reported its public state.
        /// </summary>
        public bool IsAnyInitializing()
        {
            return _collectors.Values.Any(c => c.PublicState == null);
        }

        protected override void OnException(object? message, Exception exception)
        {
            // The message is serialized to JSON and truncated to 200 characters, which keeps large
            // data messages from flooding the log.
            _logger.LogError(exception, "Failed handling {Message}", JsonExtensions.SerializeWithPrettyOptions(message).SubstringToMax(200));
        }
        
        /// <summary>
        /// Exposes only the ids of the registered children, not their states.
        /// </summary>
        protected override Task<object?> GenerateStateAsync()
        {
            return Task.FromResult<object?>(new
            {
                Collectors= _collectors.Keys.ToArray(),
            });
        }

        /// <summary>
        /// The timers are stopped before base disposal, so no further flush messages are posted to
        /// a disposed actor.
        /// </summary>
        public override void OnDispose()
        {
            _timerDisposable.Dispose();
            _longTimerDisposable.Dispose();
            base.OnDispose();
        }

        /// <summary>
        /// Aggregates counts and the data rate over children with known state, then adds controller
        /// connection counts from the cross-domain service. Children still initializing appear in
        /// no count and no list. "Running" counts RunningPreOpen, TestOpen and RunningPost
        /// together, while paused and queued are counted separately. Per-child metrics are dumped
        /// only when the query asks for them.
        /// </summary>
        private async Task<CollectorStateOverviewDto> HandleGetDebugInformationAsync(GetCollectorStateOverview arg)
        {
            var dataRate = _collectors.Values.Where(i => i.PublicState.HasValue).Sum(i => i.PublicState.Value.Patch?.AvgLinePerSeconds ?? 0);
            var created =  _collectors.Values.Where(i => i.PublicState.HasValue).Count(i => i.PublicState.Value.Patch?.State == ScriptExecutionState.CreatedOnService);
            var queued = _collectors.Values.Where(i => i.PublicState.HasValue).Count(i => i.PublicState.Value.Patch?.State == ScriptExecutionState.QueuedOnTester);
            var running = _collectors.Values.Where(i => i.PublicState.HasValue).Count(i => i.PublicState.Value.Patch?.State == ScriptExecutionState.RunningPreOpen || i.PublicState.Value.Patch?.State == ScriptExecutionState.RunningPost || i.PublicState.Value.Patch?.State == ScriptExecutionState.TestOpen);
            var paused = _collectors.Values.Where(i => i.PublicState.HasValue).Count(i => i.PublicState.Value.Patch?.State == ScriptExecutionState.PausedOnTester);
            // Runtime states from all children are flattened, then duplicates are removed with
            // Distinct.
            var runtimeStates = _collectors.Values.Where(i => i.PublicState.HasValue).SelectMany(i => i.PublicState.Value.Patch?.RuntimeState ?? Array.Empty<ScriptExecutionRuntimeStateDto>()).Distinct().ToArray();
            
            var scriptExecutionControllerCombinations = await _scriptExecutionControllerCrossDomainService.GetConnectionOverviewAsync().ConfigureAwait(false);
            
            return new CollectorStateOverviewDto
            {
                DataRate = dataRate,
                CreatedScriptExecutionCount = created,
                QueuedScriptExecutionCount = queued,
                RunningScriptExecutionCount = running,
                PausedScriptExecutionCount = paused,
                RuntimeStates = runtimeStates,
                Collectors = _collectors.Values.Where(i => i.PublicState.HasValue).Select(i => new CollectorStateOverviewCollectorDto
                {
                    Patch = i.PublicState.Value.Patch,
                    QueueSize = i.Collector.ChannelReader.Count,
                    Metrics = arg.IncludeMetrics ? i.Collector.Metrics.DumpToObject() : null
                }).ToArray(),
                Controllers = new CollectorControllerStateOverviewDto
                {
                    Connected = scriptExecutionControllerCombinations.Count(i=>i.State == IScriptExecutionControllerCrossDomainService.ControllerConnectionState.Connected),
                    WaitingForUpdate = scriptExecutionControllerCombinations.Count(i=>i.State == IScriptExecutionControllerCrossDomainService.ControllerConnectionState.WaitingForUpdate),
                    Disconnected = scriptExecutionControllerCombinations.Count(i=>i.State == IScriptExecutionControllerCrossDomainService.ControllerConnectionState.Disconnected),
                    Other = scriptExecutionControllerCombinations.Count(i=>i.State == IScriptExecutionControllerCrossDomainService.ControllerConnectionState.Other),
                },
                
            };
        }
        
        /// <summary>
        /// With an id, it asks that one child and returns the child's result, or fails when the id
        /// has no child. Without an id, it asks every child whose public state carries a PAT serial
        /// number, one after another. Their errors are only logged, and the call returns Ok(true)
        /// regardless.
        /// </summary>
        private async Task<Utils.Common.Results.Result<bool>> HandleAsync(RetryPatTesterDataImportDataCollectorMessage arg)
        {
            if (arg.ScriptExecutionId != null)
            {
                var col = _collectors.Where(i => i.Key == arg.ScriptExecutionId).Select(i => i.Value).FirstOrDefault();
                if (col == null)
                {
                    return Utils.Common.Results.Result.Fail<bool>($"Collector for script execution id {arg.ScriptExecutionId} not found.");
                }

                return await col.Collector.AskAsync<RetryPatTesterDataImportDataCollectorMessage, Utils.Common.Results.Result<bool>>(arg).ConfigureAwait(false);
            }

            var collectorValues = _collectors.Where(i=>i.Value.PublicState?.Info.PatSerialNo != null).Select(i=>i.Value).ToArray();

            foreach (var collectorValue in collectorValues)
            {
                var result = await collectorValue.Collector.AskAsync<RetryPatTesterDataImportDataCollectorMessage, Utils.Common.Results.Result<bool>>(arg).ConfigureAwait(false);
                _logger.LogResultIfHasError(result);
            }
            
            return Utils.Common.Results.Result.Ok(true);
        }


        /// <summary>
        /// The CQRS query enters the actor as an ask, so the overview is built by the registered
        /// handler like any other message.
        /// </summary>
        public async Task<SingleResult<CollectorStateOverviewDto>> HandleAsync(QueryContext<GetCollectorStateOverview> context)
        {
            var query = context.Query;
            return await AskAsync<GetCollectorStateOverview, CollectorStateOverviewDto>(query).ConfigureAwait(false);
        }

        /// <summary>
        /// Same routing for the per-execution monitoring query. A missing child surfaces as the
        /// exception thrown by that handler.
        /// </summary>
        public async Task<SingleResult<ScriptDataCollectorForScriptExecutionMonitoringState>> HandleAsync(QueryContext<GetExecutionDataCollectorMonitoringState> context)
        {
            var query = context.Query;
            return await AskAsync<GetExecutionDataCollectorMonitoringState, ScriptDataCollectorForScriptExecutionMonitoringState>(query).ConfigureAwait(false);
        }
        
       
    }
}
