/*
 * Connects experiments to their script executions: it starts, stops and deletes executions, loads
 * them for display, rewrites test cell compositions, and builds the runnable scripts for an
 * experiment. Starting, deleting and re-exporting go as messages to the script data collector,
 * while loading and composition updates read and write the repositories inside the caller's
 * SharedTransaction. A loaded execution is joined with a separately stored test cell record that
 * has the same Id, and it can also be joined with the data views whose slots reference it.
 * GetExecutableAsync crosses the experiment, test cell, controller and script services to produce
 * one ExecutableScript for each active cell, channel and script combination.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Domain.Common.Contract.Controllers;
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.Experiments.Definition;
using SollaRix.Server.Domain.Experiments.Definition.Cross;
using SollaRix.Server.Domain.Experiments.Definition.Models;
using SollaRix.Server.Domain.Experiments.Execution.ExecutionControl;
using SollaRix.Server.Domain.Measurements;
using SollaRix.Server.Domain.Measurements.DataCollectors;
using SollaRix.Server.Domain.Measurements.DataCollectors.Messages;
using SollaRix.Server.Domain.Measurements.Exports;
using SollaRix.Server.Domain.Measurements.Executables;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Domain.Measurements.DataViews;
using SollaRix.Server.Domain.Measurements.DataViews.Models;
using SollaRix.Server.Domain.Measurements.Extensions;
using SollaRix.Server.Domain.Scripts.ComposerContents;
using SollaRix.Server.Domain.Scripts.Scripts;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.Utils.Server.Database;
using ExperimentScriptExecution = SollaRix.Server.Domain.Experiments.Execution.ExecutionControl.ExperimentScriptExecution;
using DataViewType = SollaRix.Server.Domain.Measurements.DataViews.Models.DataViewType;
using ScriptExecutionComposition = SollaRix.Server.Domain.Measurements.Models.ScriptExecutionComposition;
using ScriptExecutionExperimentReference = SollaRix.Server.Domain.Measurements.Models.ScriptExecutionExperimentReference;
using ScriptExecutionScript = SollaRix.Server.Domain.Measurements.Models.ScriptExecutionScript;
using ScriptExecutionScriptStartTemperature = SollaRix.Server.Domain.Measurements.Models.ScriptExecutionScriptStartTemperature;
using ScriptExecutionTestCellPatCellType = SollaRix.Server.Domain.Common.Contract.TestCells.TestCellPatCellType;
using ScriptExecutionTestCellReference = SollaRix.Server.Domain.Measurements.Models.ScriptExecutionTestCellReference;

namespace SollaRix.Server.Domain.CrossDomain;

/// <summary>
/// Every collaborator except the OutputManager is stored as a factory and resolved by calling it
/// inside the method that needs it, so no resolved instance is kept in a field between calls.
/// </summary>
public class ExperimentScriptExecutionCrossDomainService : IExperimentScriptExecutionCrossDomainService
{
    private readonly Func<IScriptExecutionService> _scriptExecutionFactory;
    private readonly Func<IScriptExecutionRepository> _scriptExecutionRepositoryFactory;
    private readonly Func<IExperimentRepository> _experimentRepositoryFactory;
    private readonly Func<IExperimentTestCellCrossDomainService> _experimentTestCellCrossDomainServiceFactory;
    private readonly Func<IExperimentControllerCrossDomainService> _experimentControllerServiceFactory;
    private readonly Func<IExperimentScriptCrossDomainService> _experimentScriptServiceFactory;
    private readonly Func<IComposerBaseScriptRepository> _composerBaseScriptRepository;
    private readonly Func<IScriptDataCollector> _scriptDataCollectorFactory;
    /// <summary>
    /// Held as an instance rather than a factory, and queried by message through AskAsync with a
    /// typed request and reply.
    /// </summary>
    private readonly OutputManager _outputManager;
    private readonly Func<IDataViewRepository> _dataViewRepositoryFactory;
    private readonly Func<IScriptExecutionTestCellRepository> _scriptExecutionTestCellRepositoryFactory;

    public ExperimentScriptExecutionCrossDomainService(
        Func<IScriptExecutionService> scriptExecutionFactory,
        Func<IScriptExecutionRepository> scriptExecutionRepositoryFactory,
        Func<IExperimentRepository> experimentRepositoryFactory,
        Func<IExperimentTestCellCrossDomainService> experimentTestCellCrossDomainServiceFactory,
        Func<IExperimentControllerCrossDomainService> experimentControllerServiceFactory,
        Func<IExperimentScriptCrossDomainService> experimentScriptServiceFactory,
        Func<IComposerBaseScriptRepository> composerBaseScriptRepository,
        Func<IScriptDataCollector> scriptDataCollectorFactory,
        OutputManager outputManager,
        Func<IDataViewRepository> dataViewRepositoryFactory,
        Func<IScriptExecutionTestCellRepository> scriptExecutionTestCellRepositoryFactory)
    {
        _scriptExecutionFactory = scriptExecutionFactory;
        _scriptExecutionRepositoryFactory = scriptExecutionRepositoryFactory;
        _experimentRepositoryFactory = experimentRepositoryFactory;
        _experimentTestCellCrossDomainServiceFactory = experimentTestCellCrossDomainServiceFactory;
        _experimentControllerServiceFactory = experimentControllerServiceFactory;
        _experimentScriptServiceFactory = experimentScriptServiceFactory;
        _composerBaseScriptRepository = composerBaseScriptRepository;
        _scriptDataCollectorFactory = scriptDataCollectorFactory;
        _outputManager = outputManager;
        _dataViewRepositoryFactory = dataViewRepositoryFactory;
        _scriptExecutionTestCellRepositoryFactory = scriptExecutionTestCellRepositoryFactory;
    }

    /// <summary>
    /// The experiment and both filters go unchanged to the data collector, and its reply is
    /// returned as received; no checks are made here. The Result is nullable in the signature.
    /// </summary>
    public async Task<Result<Guid[]>?> CreateAndStartScriptExecutionsForExperimentAsync(Guid experimentId,
        Guid[] cellGroupsFilter, Guid[] testCellFilter)
    {
        return await _scriptDataCollectorFactory()
            .AskAsync<Result<Guid[]>>(new StartExperimentMessage(experimentId, cellGroupsFilter, testCellFilter))
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Forwards the action to the script execution service, which applies it on the controller and
    /// reports success as Result&lt;bool&gt;.
    /// </summary>
    public async Task<Result<bool>> ExecuteScriptActionAsync(BaseScriptExecutionAction action)
    {
        return await _scriptExecutionFactory().ExecuteScriptActionOnControllerAsync(action).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns the progress state the data collector last recorded for running executions, read
    /// synchronously and without a database query.
    /// </summary>
    public Measurements.Contract.DataCollectors.DataCollectorPublicState[] GetActiveExecutions()
    {
        var dataCollectorActor = _scriptDataCollectorFactory();
        return dataCollectorActor.GetLastProgressPatches();
    }

    /// <summary>
    /// The matching executions are listed first so that the delete message carries both their
    /// records and the experiment ids. The message is sent with TellAsync, which takes no reply, so
    /// this method only starts the deletion and does not wait for it to finish.
    /// </summary>
    public async Task StartDeletingScriptExecutionsByExperimentIdsAsync(Guid[] experimentIds)
    {
        var scriptExecutionService = _scriptExecutionFactory();
        var results =
            await scriptExecutionService.ListScriptExecutionByExperimentIdsAsync(experimentIds).ConfigureAwait(false);
        await _scriptDataCollectorFactory()
            .TellAsync(new IScriptDataCollector.DeleteByExecutions(results.ToArray(), experimentIds))
            .ConfigureAwait(false);
    }

    /// <summary>
    /// The relative path comes from the same service call that GenerateExperimentRelativeFolder
    /// uses, so both methods agree on where an experiment's folder lives.
    /// </summary>
    public async Task<bool> DoesExperimentFolderExistAsync(string experimentName)
    {
        var relativePath = _scriptExecutionFactory().GenerateRelativePathToExperimentDirectory(experimentName);
        return await _outputManager
            .AskAsync<OutputManager.DoesExperimentFolderExist, bool>(
                new OutputManager.DoesExperimentFolderExist(relativePath)).ConfigureAwait(false);
    }

    public string GenerateExperimentRelativeFolder(string experimentName)
    {
        return _scriptExecutionFactory().GenerateRelativePathToExperimentDirectory(experimentName);
    }
    
    public Task StopScriptActionAsync(Guid controllerId, Guid scriptExecutionId)
    {
        return _scriptExecutionFactory().StopScriptExecutionAsync(controllerId, scriptExecutionId);
    }

    /// <summary>
    /// Writes the new build number and composition fields into the test cell record of every
    /// execution that belongs to this experiment, group and test cell, and returns one notification
    /// per record written. If nothing matches, nothing is written and the list is empty, but the
    /// re-export is still registered with an empty id array.
    /// </summary>
    public async Task<IList<NotificationObject?>> UpdateCompositionAsync(Guid experimentId, Guid groupId,
        Guid testCellId, int updatedCellBuildNumber, IDynamicField[] fields, SharedTransaction transaction)
    {
        var notifications = new List<NotificationObject?>();
        var scriptExecutionRepository = _scriptExecutionRepositoryFactory();
        var testCellRepository = _scriptExecutionTestCellRepositoryFactory();
        var relevantExperiments =
            await scriptExecutionRepository.LoadAllByExperimentIdsAsync(new[] { experimentId }, transaction)
                .ConfigureAwait(false);

        // All executions of the experiment are loaded and then narrowed in memory to the one group
        // and test cell. Other groups that hold the same test cell are left unchanged.
        var relevantExecutions =
            relevantExperiments.Where(i =>
                i.Experiment.ExperimentCellGroupId == groupId && i.TestCell.TestCellId == testCellId).ToArray();
        // Test cell records are looked up by execution id, because each record shares its Id with
        // the execution it belongs to.
        var testCells = await testCellRepository.LoadAllAsync(relevantExecutions.Select(i => i.Id).ToArray(),
            transaction).ConfigureAwait(false);

        // The collector reads the compositions for the re-export in a transaction of its own, so
        // the re-export is sent once the new compositions written below are committed.
        transaction.AfterCommit(() => _scriptDataCollectorFactory()
            .TellAsync(new IScriptDataCollector.ReexportScriptExecutionInfoFile(relevantExecutions.Select(e => e.Id)
                .ToArray())));

        foreach (var testCell in testCells)
        {
            // The with expression copies the stored record and replaces only the build number and
            // composition, so the tag, cell type and other fields carry over.
            var newTestCell = testCell with { CellBuildNumber = updatedCellBuildNumber, Composition = new ScriptExecutionComposition(fields) };
            await testCellRepository.CreateOrUpdateAsync(newTestCell, transaction).ConfigureAwait(false);
            notifications.Add(new NotificationObject("ScriptExecution", newTestCell.Id, "update composition"));
        }

        return notifications;
    }

    /// <summary>
    /// Convenience overload that reduces the experiments to their ids and delegates to the id-based
    /// loader.
    /// </summary>
    public async Task<ExperimentScriptExecution[]> LoadExecutionsAsync(Experiment[] experiments, bool withDataView,
        SharedTransaction transaction)
    {
        var experimentIds = experiments.Select(i => i.Id).ToArray();
        return await LoadExecutionsAsync(experimentIds, withDataView, transaction).ConfigureAwait(false);
    }

    /// <summary>
    /// Loads every execution of the given experiments, joins each with its test cell record and,
    /// when requested, with the data views that reference it, and maps each to an
    /// ExperimentScriptExecution.
    /// </summary>
    public async Task<ExperimentScriptExecution[]> LoadExecutionsAsync(Guid[] experimentIds, bool withDataView,
        SharedTransaction transaction)
    {
        var scriptExecutionRepository = _scriptExecutionRepositoryFactory();
        var daRepository = _dataViewRepositoryFactory();
        var testCellRepository = _scriptExecutionTestCellRepositoryFactory();

        var executionsFromDatabase =
            await scriptExecutionRepository.LoadAllByExperimentIdsAsync(experimentIds, transaction)
                .ConfigureAwait(false);
        var testCells = await testCellRepository
            .LoadAllAsync(executionsFromDatabase.Select(i => i.Id).ToArray(), transaction).ConfigureAwait(false);

        // Data views are sorted by name once here, and because the mapper filters this sorted
        // array, each execution's DataViews list comes out in name order. When data views are not
        // requested, every execution gets an empty DataViews list.
        var dataViews = withDataView
            ? (await daRepository.LoadForScriptExecutionsAsync(executionsFromDatabase.Select(i => i.Id).ToArray(),
                transaction).ConfigureAwait(false)).OrderBy(i => i.Name).ToArray()
            : Array.Empty<DataView>();

        // Single requires exactly one test cell record per execution. If an execution has no
        // matching record, or more than one, this throws an InvalidOperationException instead of
        // returning a partial result.
        return executionsFromDatabase.Select(i =>
            ToExperimentScriptExecution(i, dataViews, testCells.Single(tc => tc.Id == i.Id))).ToArray();
    }

    /// <summary>
    /// Loads executions by their own ids rather than by experiment. Data views are never attached
    /// here, so DataViews is always empty, and the same one-record-per-execution rule applies to
    /// the test cell join.
    /// </summary>
    public async Task<ExperimentScriptExecution[]> LoadExecutionsByIdAsync(Guid[] requestScriptExecutionIds,
        SharedTransaction transaction)
    {
        var scriptExecutionRepository = _scriptExecutionRepositoryFactory();
        var testCellRepository = _scriptExecutionTestCellRepositoryFactory();

        var executionsFromDatabase =
            await scriptExecutionRepository.LoadAllAsync(requestScriptExecutionIds, transaction).ConfigureAwait(false);
        var testCells = await testCellRepository
            .LoadAllAsync(executionsFromDatabase.Select(i => i.Id).ToArray(), transaction).ConfigureAwait(false);
        var dataViews = Array.Empty<DataView>();

        return executionsFromDatabase.Select(i =>
            ToExperimentScriptExecution(i, dataViews, testCells.Single(tc => tc.Id == i.Id))).ToArray();
    }

    /// <summary>
    /// Flattens an execution and its test cell record into the experiment-side view. The
    /// composition fields come from the separately stored test cell record, not from the
    /// execution's embedded test cell reference. AvgLinesPerSeconds is always null here, and the
    /// live figures come from cached statistics. A data view is attached to every execution that
    /// appears in any of its slots, so a view with slots for two executions shows up under both. A
    /// view is flagged as the default one only when its type is SingleCell.
    /// </summary>
    private static ExperimentScriptExecution ToExperimentScriptExecution(ScriptExecution i, DataView[] dataViews, ScriptExecutionTestCell testCell)
    {
        return new ExperimentScriptExecution
        {
            ScriptExecutionId = i.Id,
            ScriptExecutionState = i.State,

            ScriptId = i.Script.ScriptId,
            ScriptType = i.Script.ScriptType,
            ScriptName = i.Script.ScriptName,
            Position = i.Position,

            TestCellId = i.TestCell.TestCellId,
            CellTag = i.TestCell.CellTag,
            TestCellCompositionFields = testCell.Composition.Fields,

            ControllerId = i.Channel.ControllerId,

            ExperimentId = i.Experiment.ExperimentId,
            ExperimentCellGroupId = i.Experiment.ExperimentCellGroupId,

            HasNotConfirmedWarnings = i.StatisticsCache.HasNotConfirmedWarnings,
            HasNotConfirmedErrors = i.StatisticsCache.HasNotConfirmedErrors,
            LineCount = i.StatisticsCache.LineCount,
            EstimatedFileSizeInMb = i.StatisticsCache.EstimatedFileSizeInMb,
            AvgLinesPerSeconds = null,
            ProgressInPercent = i.StatisticsCache.Progress,

            StartedOn = i.StartedExecutionServerInfoOn,
            Time = i.StatisticsCache.Time,
            Cycle = i.StatisticsCache.Cycle,
            OutputVariables = i.StatisticsCache.OutputVariables,

            RelativeExportPath = i.RelativeExportPath,

            DataViews = dataViews.Where(d => d.Slots.Any(s => s.ScriptExecution.ScriptExecutionId == i.Id)).Select(
                da => new Experiments.Execution.ExecutionControl.ExperimentDataView
                {
                    Id = da.Id,
                    Name = da.Name,
                    Description = da.Description,
                    IsDefaultScriptExecutionDataView = da.Type == DataViewType.SingleCell,
                    CreatedOn = da.CreatedOn
                }).ToArray()
        };
    }
    
    /// <summary>
    /// Builds the runnable scripts for one experiment and throws if the experiment does not exist.
    /// For each group it takes the scripts whose experiment target names this experiment and group.
    /// It then emits one entry for each pair of such a script and a cell that was not freed early
    /// and has a channel. For example, a group with three scripts and two active cells, only one of
    /// which has a channel, yields three entries. Every entry gets a fresh Guid as its Id, so
    /// repeated calls never reuse ids.
    /// </summary>
    public async Task<ExecutableScript[]> GetExecutableAsync(Guid experimentId, SharedTransaction transaction)
    {
        var experimentRepository = _experimentRepositoryFactory();
        var testCellCrossDomainService = _experimentTestCellCrossDomainServiceFactory();
        var controllerCrossDomainService = _experimentControllerServiceFactory();
        var scriptCrossDomainService = _experimentScriptServiceFactory();
        var composerScriptRepository = _composerBaseScriptRepository();

        var experiment = await experimentRepository.LoadAsync(experimentId, transaction).ConfigureAwait(false);
        if (experiment == null)
        {
            throw new Exception($"Experiment with id {experimentId} not found");
        }

        var testCells = await testCellCrossDomainService.LoadEntitiesByIdsAsync(new[] { experiment }, transaction)
            .ConfigureAwait(false);
        var channelReferences = await controllerCrossDomainService.LoadChannelsAsync(testCells).ConfigureAwait(false);
        var scripts = await scriptCrossDomainService.LoadAllAsync(new[] { experiment }, withContent: true,
            transaction).ConfigureAwait(false);
        // The composer base script is loaded once and reused in every conversion below.
        var lua = await composerScriptRepository.LoadAsync(transaction).ConfigureAwait(false);

        var results = new List<ExecutableScript>();

        foreach (var group in experiment.Groups)
        {
            var usedScripts =
                scripts.Where(i => i.Target.AsExperimentTarget() is { } experimentTarget &&
                                   experimentTarget.ExperimentId == experimentId &&
                                   experimentTarget.ExperimentCellGroupId == group.Id).ToArray();

            foreach (var cell in group.Cells.Where(i => !i.FreedEarly))
            {
                var testCell = testCells.FirstOrDefault(i => i.Id == cell.TestCellId);
                // Channels are keyed by cell tag. A cell with no channel gets null here and is
                // skipped silently, so none of its scripts are produced.
                var channel = channelReferences.TryGetValueOrDefault(cell.TestCellTag, null);
                if (channel == null)
                {
                    continue;
                }

                foreach (var usedScript in usedScripts)
                {
                    // Conversion runs once per cell and script rather than once per script,
                    // because the weight section is filled from that particular cell's build
                    // fields.
                    var convertedLua = ScriptConversionHelper.ConvertToLua(lua, usedScript.Content).ReplaceWeightSection(testCell.CellBuild.Fields);

                    var target = usedScript.Target.AsExperimentTarget();

                    // The start temperature stays null unless the script's target defines one, and
                    // then its temperature and wait time are copied over.
                    ScriptExecutionScriptStartTemperature? startTemperature = null;

                    if (target.StartTemperature != null)
                    {
                        startTemperature = new ScriptExecutionScriptStartTemperature
                        {
                            Temperature = target.StartTemperature.Temperature,
                            WaitInMinutes = target.StartTemperature.WaitInMinutes
                        };
                    }

                    // The composition is built from the same build fields that filled the weight
                    // section, so the recorded composition matches what the Lua script was given.
                    var newTestCell = new ExecutableScriptTestCell(
                        new ScriptExecutionTestCellReference(cell.TestCellId, cell.TestCellTag,
                            testCell.TestCellPatCellType),
                        cell.TestCellBuild,
                        cell.FreedEarly,
                        new ScriptExecutionComposition(testCell.CellBuild.Fields));

                    // Missing controller, channel and board names and serial numbers become empty
                    // strings. A temperature controller reference is attached only when the
                    // channel has a temperature controller.
                    results.Add(new ExecutableScript(
                        new ScriptExecutionExperimentReference(experiment.Id, experiment.Name,
                            group.Id, group.Name),
                        new ScriptExecutionChannelReference(
                            channel.ControllerType.ToModel(),
                            channel.ControllerId,
                            channel.ControllerName ?? string.Empty,
                            channel.ChannelId,
                            channel.ChannelName ?? string.Empty,
                            channel.ChannelBoardId ?? string.Empty,
                            channel.ChannelBoardSerialNumber ?? string.Empty),
                        newTestCell,
                        new ScriptExecutionScript(
                            usedScript.Content.ToType(),
                            usedScript.Id, usedScript.Version,
                            usedScript.Name, usedScript.Description,
                            target.Position,
                            usedScript.Target.AsExperimentTarget().TemplateTarget,
                            startTemperature,
                            usedScript.Content as ComposerScriptContent,
                            new Common.Contract.LuaContents.Models.LuaScriptContent(convertedLua))
                        {
                            Id = Guid.NewGuid()
                        },
                        channel.TemperatureController == null
                            ? null
                            : new ScriptExecutionTemperatureControllerReference(
                                channel.TemperatureController.TemperatureControllerId,
                                channel.TemperatureController.TemperatureControllerName)
                    ));
                }
            }
        }

        return results.ToArray();
    }
}
