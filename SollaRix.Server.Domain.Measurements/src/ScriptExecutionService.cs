/*
 * Manages script executions of experiments: it creates them with a stored script copy, a test cell
 * snapshot and data views, answers read queries, and passes user commands on to the script data
 * collector. CreateScriptExecutionsAsync works inside the caller's shared transaction and loads
 * the existing executions once, then extends that list as it creates new ones. Query handlers read
 * through the transaction in their context and merge in the latest progress patches held by the
 * data collector. Command handlers validate where a validator collection exists and then send
 * messages to the data collector with TellAsync or AskAsync. A script execution, its script copy
 * and its test cell snapshot share one Guid Id, so lookups join on that Id.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;
using SollaRix.Server.Domain.Measurements.Contract.Outputs;
using SollaRix.Server.Domain.Measurements.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements.Cross;
using SollaRix.Server.Domain.Measurements.DataCollectors;
using SollaRix.Server.Domain.Measurements.DataCollectors.Messages;
using SollaRix.Server.Domain.Measurements.DataViews;
using SollaRix.Server.Domain.Measurements.DataViews.Models;
using SollaRix.Server.Domain.Measurements.DataViews.Services;
using SollaRix.Server.Domain.Measurements.Exports;
using SollaRix.Server.Domain.Measurements.Executables;
using SollaRix.Server.Domain.Measurements.Extensions;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Domain.Measurements.Validators;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Extensions;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Domain.Measurements;

/// <summary>
/// Serves as the script execution service and as the handler for its queries and commands; every
/// constructor parameter is copied into a readonly field and no other state is kept.
/// </summary>
public class ScriptExecutionService(
    IScriptExecutionRepository scriptExecutionRepository,
    IDataViewService dataViewService,
    IScriptExecutionScriptRepository scriptExecutionScriptRepository,
    ITransactionFactory transactionFactory,
    IScriptExecutionTestCellCrossDomainService scriptExecutionTestCellCrossDomainService,
    IScriptExecutionControllerCrossDomainService scriptExecutionControllerCrossDomainService,
    ILogger<ScriptExecutionService> logger,
    OutputManager outputManager,
    IScriptDataCollector dataCollector,
    IScriptExecutionOutputRepository scriptExecutionOutputRepository,
    IExportSettings settings,
    IDataViewRepository dataViewRepository,
    RestartScriptExecutionsCommandValidatorCollection restartScriptExecutionsCommandValidators,
    ReexportScriptExecutionsCommandValidatorCollection reexportScriptExecutionsCommandValidators,
    IScriptExecutionTestCellRepository scriptExecutionTestCellRepository,
    IScriptExecutionExperimentCrossDomainService scriptExecutionExperimentCrossDomainService,
    ICommandExecutor commandExecutor
)
    : IScriptExecutionService,
        ISingleQueryHandler<GetChartSourceForScriptExecutionQuery, ChartSourceDto>,
        IListQueryHandler<ListScriptExecutionsQuery, ScriptExecutionDto>,
        ISingleQueryHandler<GetScriptExecutionScriptQuery, ScriptExecutionScriptInfoDto>,
        ISingleQueryHandler<GetScriptExecutionRestartContextQuery, ScriptExecutionRestartContextDto>,
        ISingleQueryHandler<GetScriptExecutionVariablesQuery, ScriptExecutionVariablesOnlyDto>,
        ISingleQueryHandler<GetScriptExecutionQuery, ScriptExecutionDto>,
        ICommandHandler<ConfirmScriptExecutionErrorsCommand>,
        ICommandHandler<RestartScriptExecutionsCommand>,
        ICommandHandler<ReexportScriptExecutionsCommand>,
        ICommandHandler<RetryPatTesterDataImport>
{
    private readonly IDataViewRepository _dataViewRepository = dataViewRepository;
    private readonly IScriptExecutionRepository _scriptExecutionRepository = scriptExecutionRepository;

    private readonly IScriptExecutionTestCellRepository _scriptExecutionTestCellRepository =
        scriptExecutionTestCellRepository;

    private readonly IDataViewService _dataViewService = dataViewService;
    private readonly IScriptExecutionScriptRepository _scriptExecutionScriptRepository = scriptExecutionScriptRepository;
    private readonly ITransactionFactory _transactionFactory = transactionFactory;

    private readonly IScriptExecutionTestCellCrossDomainService _scriptExecutionTestCellCrossDomainService =
        scriptExecutionTestCellCrossDomainService;

    private readonly IScriptExecutionControllerCrossDomainService _scriptExecutionControllerCrossDomainService =
        scriptExecutionControllerCrossDomainService;

    private readonly IScriptExecutionExperimentCrossDomainService _scriptExecutionExperimentCrossDomainService =
        scriptExecutionExperimentCrossDomainService;

    private readonly ILogger<ScriptExecutionService> _logger = logger;
    private readonly OutputManager _outputManager = outputManager;
    // Receives all restart, reexport, stop, confirm and retry messages and supplies the last
    // progress patches that queries merge into their results.
    private readonly IScriptDataCollector _dataCollector = dataCollector;
    private readonly IScriptExecutionOutputRepository _scriptExecutionOutputRepository = scriptExecutionOutputRepository;
    private readonly IExportSettings _settings = settings;

    private readonly RestartScriptExecutionsCommandValidatorCollection _restartScriptExecutionsCommandValidators =
        restartScriptExecutionsCommandValidators;

    private readonly ReexportScriptExecutionsCommandValidatorCollection _reexportScriptExecutionsCommandValidators =
        reexportScriptExecutionsCommandValidators;

    private readonly ICommandExecutor _commandExecutor = commandExecutor;

    // Queries

    public async Task<SingleResult<ScriptExecutionScriptInfoDto>> HandleAsync(
        QueryContext<GetScriptExecutionScriptQuery> context
    )
    {
        // The script copy is stored under the script execution's own Id, so the execution id from
        // the query loads it directly.
        var request = context.Query;
        var transaction = context.Transaction;
        var script = await _scriptExecutionScriptRepository.LoadAsync(
            request.ScriptExecutionId,
            transaction
        ).ConfigureAwait(false);
        if (script == null)
        {
            // An unknown id gives an empty result rather than an exception.
            return SingleResult<ScriptExecutionScriptInfoDto>.Empty;
        }

        return script.ToInfoDto().ToSingleResult();
    }

    public async Task<(
        List<ScriptExecution> ScriptExecutions,
        IList<NotificationObject?> Notifications
    )> CreateScriptExecutionsAsync(
        ExecutableScript[] executables,
        SharedTransaction transaction
    )
    {
        List<ScriptExecution> newScriptExecutions = [];
        // Entries may be null, because the data view services and the test cell update can return
        // no notification.
        List<NotificationObject?> notifications = [];

        // The test cell update runs before any execution is created, and whatever it returns is
        // appended to the same notification list.
        await _scriptExecutionTestCellCrossDomainService.UpdateOnExperimentStartAsync(
            executables,
            transaction
        ).AddResultToAsync(notifications).ConfigureAwait(false);

        // All executions of every distinct experiment in the batch are loaded once and filtered in
        // memory; new executions are appended to this list later, so later executables in the same
        // call see them.
        var allScriptExecutions = (await _scriptExecutionRepository
            .LoadAllByExperimentIdsAsync(executables.Select(i => i.Experiment.ExperimentId).Distinct().ToArray(),
                transaction).ConfigureAwait(false)).ToList();

        // Data views of the existing executions, keyed by their Id, are handed to the data view
        // service so new views can be built from or grouped with older ones.
        var allDataViews = (await _dataViewService.LoadAllDataViewsAsync(
            allScriptExecutions.Select(i => i.Id).ToArray(), transaction).ConfigureAwait(false)).ToDictionary(
            i => i.Id, i => i);

        // Executables are handled in ascending script position, so the positions given to new
        // executions follow the script order within each test cell.
        foreach (var executable in executables.OrderBy(i => i.Script.Position))
        {
            var scriptExecutions = allScriptExecutions.Where(i =>
                i.Experiment.ExperimentId == executable.Experiment.ExperimentId
            ).ToArray();
            // The new position is one more than the highest position among executions of the same
            // experiment, cell group and test cell. With existing positions 1 and 3 it becomes 4;
            // with none, DefaultIfEmpty(0) gives 0 and the position is 1.
            var position = scriptExecutions.Where(i =>
                    i.Experiment.ExperimentId == executable.Experiment.ExperimentId &&
                    i.Experiment.ExperimentCellGroupId == executable.Experiment.ExperimentCellGroupId &&
                    i.TestCell.TestCellId == executable.TestCell.Reference.TestCellId)
                .Select(i => i.Position)
                .DefaultIfEmpty(0)
                .Max() +
                           1;
            // An execution with the same experiment, cell group, test cell and script id already
            // exists, so nothing is created; calling again with the same executables adds no
            // duplicates.
            if (scriptExecutions.Any(i =>
                    i.Experiment.ExperimentId == executable.Experiment.ExperimentId &&
                    i.Experiment.ExperimentCellGroupId == executable.Experiment.ExperimentCellGroupId &&
                    i.TestCell.TestCellId == executable.TestCell.Reference.TestCellId &&
                    i.Script.ScriptId == executable.Script.ScriptId))
            {
                continue; //script already exists for these conditions
            }

            // Same script id and cell group on any test cell; this execution is passed to the
            // default data view creation.
            var sameScript = scriptExecutions.FirstOrDefault(i =>
                i.Script.ScriptId == executable.Script.ScriptId &&
                i.Experiment.ExperimentCellGroupId == executable.Experiment.ExperimentCellGroupId
            );
            // Matching by script name prefers an execution in the same cell group and falls back
            // to any execution of the experiment with that name; the match feeds the group data
            // view.
            var existingScriptExecutionFromSameScriptName = scriptExecutions.FirstOrDefault(i =>
                i.Script.ScriptName == executable.Script.ScriptName &&
                i.Experiment.ExperimentCellGroupId == executable.Experiment.ExperimentCellGroupId);
            if (existingScriptExecutionFromSameScriptName == null)
                existingScriptExecutionFromSameScriptName = scriptExecutions.FirstOrDefault(i =>
                    i.Script.ScriptName == executable.Script.ScriptName);
            var scriptReference = new ScriptExecutionScriptReference(
                executable.Script.ScriptType,
                executable.Script.ScriptId,
                executable.Script.ScriptName
            );
            // A missing channel throws and ends the whole method, so executables after it in the
            // batch are not processed.
            var scriptExecution = new ScriptExecution(
                ScriptExecutionState.Pending,
                executable.Experiment,
                executable.Channel ?? throw new Exception("Channel is required for script execution"),
                executable.TestCell.Reference,
                scriptReference,
                executable.TemperatureController,
                position
            ) { Id = Guid.NewGuid() };
            // The export path is built from the export settings and then converted with
            // ToLinuxPath before it is stored on the execution.
            scriptExecution.RelativeExportPath = scriptExecution.GenerateRelativePathToOutputDirectory(_settings)
                .ToLinuxPath();

            // The template name is read from the script's Lua source and passed with the template
            // source to the default data view creation.
            var metadateTemplateName = executable.Script.Lua.GetMetadateTemplateName();
            // Both data views are created before the execution record itself is written, all
            // within the same transaction.
            notifications.Add(await _dataViewService.CreateDefaultScriptExecutionDataViewAsync(
                scriptExecution,
                sameScript,
                allDataViews,
                metadateTemplateName,
                executable.Script.TemplateSource,
                transaction
            ).ConfigureAwait(false));
            notifications.Add(await _dataViewService.CreateGroupScriptExecutionDataViewAsync(
                scriptExecution,
                existingScriptExecutionFromSameScriptName,
                allDataViews,
                transaction
            ).ConfigureAwait(false));
            await _scriptExecutionRepository.CreateOrUpdateAsync(scriptExecution, transaction).ConfigureAwait(false);
            // Adding to the shared list lets the position and duplicate checks of later
            // executables in this loop take this execution into account.
            allScriptExecutions.Add(scriptExecution);
            newScriptExecutions.Add(scriptExecution);

            // The script copy takes the execution's Id through a record copy, which is the key
            // every later script lookup uses.
            var scriptExecutionScript = executable.Script with { Id = scriptExecution.Id };
            await _scriptExecutionScriptRepository.CreateOrUpdateAsync(scriptExecutionScript, transaction)
                .ConfigureAwait(false);

            var currentExecutableTestCell = executable.TestCell;
            // The test cell snapshot also gets the execution's Id; the list, get and live update
            // paths find it by that Id.
            var scriptExecutionTestCell = new ScriptExecutionTestCell(
                currentExecutableTestCell.Reference.TestCellId,
                executable.TestCell.TestCellBuild,
                currentExecutableTestCell.Reference.CellTag,
                currentExecutableTestCell.Reference.PatCellType,
                executable.TestCell.TestCellComposition
            ) { Id = scriptExecution.Id };
            await _scriptExecutionTestCellRepository.CreateOrUpdateAsync(scriptExecutionTestCell, transaction)
                .ConfigureAwait(false);
        }

        // Only executions created in this call are returned; skipped executables add nothing.
        return (newScriptExecutions, notifications);
    }

    public string GenerateRelativePathToExperimentDirectory(
        string experimentName
    )
    {
        // The experiment directory comes from the settings pattern with every "[ExperimentName]"
        // placeholder replaced by the sanitized experiment name.
        return _settings.PatternOnlyExperiment.Replace(
            "[ExperimentName]"
            , experimentName.SanitizeFileName()
        );
    }


    // This overload owns its transaction and commits it after the read; if the read throws, Commit
    // is skipped and the using statement disposes the transaction.
    public async Task<List<Guid>> ListScriptExecutionByExperimentIdsAsync(Guid[] experimentIds)
    {
        using var transaction = _transactionFactory.Create();
        var result = await ListScriptExecutionByExperimentIdsAsync(experimentIds, transaction).ConfigureAwait(false);
        transaction.Commit();
        return result;
    }

    public async Task<List<Guid>> ListScriptExecutionByExperimentIdsAsync(
        Guid[] experimentIds,
        SharedTransaction transaction)
    {
        try
        {
            // Only the ids of the experiments' executions are returned.
            return (await _scriptExecutionRepository.LoadAllByExperimentIdsAsync(experimentIds, transaction).ConfigureAwait(false)).Select(i => i.Id).ToList();
        }
        catch (Exception e)
        {
            // Any failure is rethrown with the experiment ids joined by commas in the message and
            // the original exception kept as inner exception.
            throw new Exception("List script execution by experiments failed for: " + experimentIds.JoinArrayByComma(),
                e);
        }
    }


    public async Task UpdateScriptInExecutionAsync(
        Guid scriptExecutionId,
        ExperimentScriptTarget experimentScriptTarget,
        ScriptExecutionScript scriptExecutionScript,
        SharedTransaction transaction)
    {
        // The given script is stored under the execution's id, creating or replacing the script
        // copy of that execution.
        var executionScript = scriptExecutionScript with { Id = scriptExecutionId };
        await _scriptExecutionScriptRepository.CreateOrUpdateAsync(executionScript, transaction).ConfigureAwait(false);
    }

    public async Task<Result<bool>> ExecuteScriptActionOnControllerAsync(
        BaseScriptExecutionAction scriptExecutionAction)
    {
        // Controller failures are gathered as warnings instead of being rethrown to the caller.
        var warnings = new List<Result<bool>>();
        try
        {
            await _scriptExecutionControllerCrossDomainService.ExecuteScriptActionOnControllerAsync(
                scriptExecutionAction
            ).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            // If a stop action fails on the controller, the data collector is told to force cancel
            // the execution, so it still ends on this side.
            if (scriptExecutionAction is StopScriptExecutionAction)
            {
                warnings.Add(Result.Warning<bool>(e, "Could not stop script on controller"));
                await _dataCollector.TellAsync(
                    new IScriptDataCollector.ForceCancelScriptExecution(scriptExecutionAction.ScriptExecutionId,
                        "Failed to call StopScriptExecutionAction on controller")).ConfigureAwait(false);
            }
            else
            {
                warnings.Add(Result.Warning<bool>(e, "Could not execute script action on controller"));
            }
        }

        // With no warning the plain Ok(true) result is returned.
        if (!warnings.Any())
        {
            return Result.Ok(true);
        }

        // On failure the value stays true while the error reason carries every warning message, so
        // callers can tell a partial success from an error.
        var reasonMessages = warnings.SelectMany(i => i.ErrorReason?.Messages ?? []).ToArray();
        return new Result<bool>
        {
            Value = true,
            ErrorReason = new(reasonMessages)
        };
    }

    public Task StopScriptExecutionAsync(
        Guid controllerId,
        Guid scriptExecutionId
    )
    {
        // Stopping only sends a manual stop message for the execution id to the data collector.
        return _dataCollector.TellAsync(new StopScriptExecutionManually(scriptExecutionId));
    }

    public async Task LiveUpdateScriptInExecutionsAsync(
        Guid experimentId,
        Guid cellGroupId,
        Guid scriptId
    )
    {
        // A read transaction is opened here and disposed in the finally block whether or not it
        // was committed.
        var transaction = _transactionFactory.CreateRead();
        try
        {
            var scriptExecutions = await _scriptExecutionRepository.LoadAllByExperimentIdsAsync(
                [experimentId],
                transaction
            ).ConfigureAwait(false);
            // Only executions of this experiment, cell group and script are kept, and of those
            // only states that allow a live update.
            var relevantScriptExecutions = scriptExecutions
                .Where(i => 
                    i.Experiment.ExperimentId == experimentId &&
                    i.Experiment.ExperimentCellGroupId == cellGroupId &&
                    i.Script.ScriptId == scriptId
                )
                .ToArray();
            relevantScriptExecutions = relevantScriptExecutions
                .Where(i => i.State.IsLiveUpdateable())
                .ToArray();

            // Script copies and test cells are loaded for all executions of the experiment, not
            // only the filtered ones, and looked up by Id below.
            var scripts = await _scriptExecutionScriptRepository.LoadAllAsync(
                scriptExecutions.Select(i => i.Id).ToArray(),
                transaction
            ).ConfigureAwait(false);
            var testCells = await _scriptExecutionTestCellRepository.LoadAllAsync(
                scriptExecutions.Select(i => i.Id).ToArray(),
                transaction
            ).ConfigureAwait(false);
            // The transaction is committed before any message or controller call, so it is not
            // held during the slower work that follows.
            transaction.Commit();

            // Every live script file is created before any controller is updated. A missing script
            // copy here throws out of the whole method, unlike in the loop below.
            foreach (var execution in relevantScriptExecutions)
            {
                var script = scripts.FirstOrDefault(i => i.Id == execution.Id) ??
                             throw new Exception($"Script execution script with id {execution.Id} not found");
                await _outputManager.TellAsync(new OutputManager.CreateScriptFile(execution, script, Live: true))
                    .ConfigureAwait(false);
            }

            foreach (var scriptExecution in relevantScriptExecutions)
            {
                // Each controller update has its own try block, so one failing execution is logged
                // and the rest are still updated.
                try
                {
                    var script = scripts.FirstOrDefault(i => i.Id == scriptExecution.Id) ??
                                 throw new Exception($"Script execution script with id {scriptExecution.Id} not found");
                    var testCell = testCells.FirstOrDefault(i => i.Id == scriptExecution.Id) ??
                                   throw new Exception(
                                       $"Script execution test cell with id {scriptExecution.Id} not found"
                                   );
                    await _scriptExecutionControllerCrossDomainService.LiveUpdateOnControllerAsync(
                        scriptExecution,
                        script,
                        testCell
                    ).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Live update script failed");
                }
            }
        }
        finally
        {
            transaction?.Dispose();
        }
    }

    public async Task<SingleResult<ChartSourceDto>> HandleAsync(
        QueryContext<GetChartSourceForScriptExecutionQuery> context
    )
    {
        var request = context.Query;
        var transaction = context.Transaction;
        var scriptExecution = await _scriptExecutionRepository.LoadAsync(
            request.ScriptExecutionId,
            transaction
        ).ConfigureAwait(false);
        var outputs = await _scriptExecutionOutputRepository.LoadAllByScriptExecutionAsync(
            request.ScriptExecutionId,
            transaction
        ).ConfigureAwait(false);
        // Progress.txt and log.txt are left out of the chart files; every other output is
        // returned.
        outputs = outputs.Where(i => i.Name is not "Progress.txt" and not "log.txt").ToArray();

        // The outputs are loaded before this check, so an unknown id still costs one output query
        // before returning empty.
        if (scriptExecution == null)
        {
            return SingleResult<ChartSourceDto>.Empty;
        }

        return new ChartSourceDto
        {
            Experiment = scriptExecution.Experiment.ToDto(),
            Script = scriptExecution.Script.ToDto(),
            ScriptExecutionId = scriptExecution.Id,
            Files = outputs.Select(i => i.ToDto()).ToArray()
        };
    }

    public async Task<ICommandResult> HandleAsync(
        CommandContext<ConfirmScriptExecutionErrorsCommand> context
    )
    {
        var request = context.Command;
        // One confirm message is sent per id; the handler returns Ok without waiting for the data
        // collector to act on them.
        foreach (var scriptExecutionId in request.ScriptExecutionIds)
        {
            await _dataCollector.TellAsync(
                new IScriptDataCollector.ConfirmErrorsAndWarningScriptExecution(scriptExecutionId)
            ).ConfigureAwait(false);
        }

        return CommandResult.Ok();
    }


    public async Task<ListResult<ScriptExecutionDto>> HandleAsync(
        QueryContext<ListScriptExecutionsQuery> context
    )
    {
        var request = context.Query;
        var transaction = context.Transaction;

        // A null search string is passed as an empty string, here and in the count below, so the
        // page and the total use the same filter.
        var scriptExecutions = await _scriptExecutionRepository.LoadPageAsync(
            request.SearchString ?? string.Empty,
            request.Page,
            transaction
        ).ConfigureAwait(false);

        // Test cells and data views are loaded for the ids of this page only.
        var testCells = await _scriptExecutionTestCellRepository
            .LoadAllAsync(scriptExecutions.Select(i => i.Id).ToArray(), transaction).ConfigureAwait(false);
        var dataViews = await _dataViewRepository.LoadForScriptExecutionsAsync(scriptExecutions.Select(i => i.Id).ToArray(), transaction).ConfigureAwait(false);

        long? total = null;
        // The total is counted only when the page asks for it; otherwise TotalCount stays null.
        if (request.Page?.CalculateTotal ?? false)
        {
            total = await _scriptExecutionRepository.CountAsync(
                request.SearchString ?? string.Empty,
                transaction
            ).ConfigureAwait(false);
        }

        // The latest progress patches from the data collector are merged into each DTO to show the
        // current live state.
        var currentState = _dataCollector.GetLastProgressPatches();
        var items = scriptExecutions.Select(
            m => m.ToDto(testCells.Single(i => i.Id == m.Id), dataViews, currentState)
        ).ToArray();

        return new ListResult<ScriptExecutionDto>
        {
            Items = items,
            TotalCount = total
        };
    }

    public async Task<SingleResult<ScriptExecutionDto>> HandleAsync(
        QueryContext<GetScriptExecutionQuery> context
    )
    {
        var request = context.Query;
        var transaction = context.Transaction;

        var scriptExecution = await _scriptExecutionRepository.LoadAsync(
            request.ScriptExecutionId,
            transaction
        ).ConfigureAwait(false);
        var testCell = await _scriptExecutionTestCellRepository
            .LoadAsync(request.ScriptExecutionId, transaction).ConfigureAwait(false);


        // Data views stay empty when the execution does not exist.
        var dataViews = Array.Empty<DataView>();
        if (scriptExecution != null)
        {
            dataViews = await _dataViewRepository.LoadForScriptExecutionAsync(scriptExecution.Id, transaction).ConfigureAwait(false);
        }

        // An execution without its test cell snapshot is treated as broken data and throws; a
        // missing execution instead yields an empty result below.
        if (testCell == null && scriptExecution != null)
        {
            throw new Exception("Script execution test cell not found for id: " + request.ScriptExecutionId);
        }

        var currentState = _dataCollector.GetLastProgressPatches();

        if (scriptExecution == null)
        {
            return SingleResult<ScriptExecutionDto>.Empty;
        }

        // At this point the test cell is known to be present, and its id is attached as the
        // connected TestCell.
        return scriptExecution.ToDto(testCell, dataViews, currentState)
            .ToSingleResult()
            .WithConnected("TestCell", testCell.TestCellId);
    }

    public async Task<SingleResult<ScriptExecutionVariablesOnlyDto>> HandleAsync(
        QueryContext<GetScriptExecutionVariablesQuery> context
    )
    {
        var request = context.Query;
        var transaction = context.Transaction;

        var execution = await _scriptExecutionRepository.LoadAsync(
            request.ScriptExecutionId,
            transaction
        ).ConfigureAwait(false);
        if (execution == null)
        {
            return SingleResult<ScriptExecutionVariablesOnlyDto>.Empty;
        }

        // A live progress patch for this execution supplies its output variables when present.
        var patch = _dataCollector.GetLastProgressPatches().FirstOrDefault(
            i => i.Patch?.ScriptExecutionId == execution.Id
        ).Patch;
        Dictionary<string, string>? outputVariables;
        if (patch != null)
        {
            outputVariables = patch.OutputVariables;
        }
        else
        {
            // With no live patch, output variables are read from the stored Output-Variables.txt
            // output instead.
            outputVariables = await _scriptExecutionOutputRepository.LoadVariableFileAsync(
                execution.Id,
                "Output-Variables.txt",
                transaction
            ).ConfigureAwait(false);
        }

        // Input variables are always read from the stored Input-Variables.txt output.
        var inputVariables = await _scriptExecutionOutputRepository.LoadVariableFileAsync(
            execution.Id,
            "Input-Variables.txt",
            transaction
        ).ConfigureAwait(false);

        return new ScriptExecutionVariablesOnlyDto
        {
            Id = execution.Id,
            InputVariables = inputVariables!,
            OutputVariables = outputVariables!
        }.ToSingleResult();
    }

    public async Task<ICommandResult> HandleAsync(
        CommandContext<RestartScriptExecutionsCommand> context
    )
    {
        var request = context.Command;
        var transaction = context.Transaction;
        var cancellationToken = context.CancellationToken;

        List<ScriptExecutionRestartContextDto> contexts = [];
        // A restart context is built for each id through a child query that runs with this
        // command's context; any id without a context throws before validation starts.
        foreach (var requestScriptExecutionId in request.ScriptExecutionIds)
        {
            var restartContext = await _commandExecutor.ExecuteChildQueryAsync(
                new GetScriptExecutionRestartContextQuery
                {
                    ScriptExecutionId = requestScriptExecutionId
                },
                context
            ).ConfigureAwait(false);
            contexts.Add(restartContext.Result ?? throw new Exception("Could not get restart context for " + requestScriptExecutionId));
        }

        // The validators receive the transaction, the collected restart contexts and both
        // repositories as their inputs.
        var validationResult = await _restartScriptExecutionsCommandValidators.ValidateAsync(
            request,
            [transaction, contexts, _scriptExecutionRepository, _scriptExecutionOutputRepository],
            cancellationToken
        ).ConfigureAwait(false);
        // The validation result is handed to the context before any restart message is sent, so a
        // failing check stops the command before anything restarts.
        context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

        //run
        foreach (var requestScriptExecutionId in request.ScriptExecutionIds)
        {
            // Restart messages go to the data collector one per id, in the order the ids were
            // given.
            await _dataCollector.TellAsync(
                new RestartScriptExecution(requestScriptExecutionId)
            ).ConfigureAwait(false);
        }

        return CommandResult.Ok();
    }

    public async Task<SingleResult<ScriptExecutionRestartContextDto>> HandleAsync(
        QueryContext<GetScriptExecutionRestartContextQuery> context
    )
    {
        var request = context.Query;
        var transaction = context.Transaction;
        var scriptExecution = await _scriptExecutionRepository.LoadAsync(
            request.ScriptExecutionId,
            transaction
        ).ConfigureAwait(false);
        // An unknown execution gives an empty context; the restart command turns that into an
        // exception.
        if (scriptExecution == null)
        {
            return SingleResult<ScriptExecutionRestartContextDto>.Empty;
        }

        //collect old script information
        var scriptExecutionScript = await _scriptExecutionScriptRepository.LoadAsync(
            scriptExecution.Id,
            transaction
        ).ConfigureAwait(false);
        // The stored script copy describes the script the execution actually ran and becomes the
        // old side of the comparison.
        if (scriptExecutionScript == null)
        {
            throw new Exception("Script execution script not found for restart context");
        }

        //collect new information via getting the executable in the experiment
        var executable = await _scriptExecutionExperimentCrossDomainService.GetSpecificExecutableAsync(
            scriptExecution.Experiment.ExperimentId,
            scriptExecution.Experiment.ExperimentCellGroupId,
            scriptExecution.Script.ScriptId,
            scriptExecution.TestCell.TestCellId,
            true,
            transaction
        ).ConfigureAwait(false);
        if (executable == null)
        {
            throw new Exception("Could not find executable for script execution restart context");
        }

        //compare to see if we have changed
        ScriptExecutionRestartContextExecutableDto executableDto = new()
        {
            TestCell = new(executable.TestCell.FreedEarly),
            OldScript = new()
            {
                Id = scriptExecutionScript.ScriptId,
                Name = scriptExecutionScript.ScriptName,
                Version = scriptExecutionScript.Version
            },
            NewScript = new()
            {
                Id = executable.Script.ScriptId,
                Name = executable.Script.ScriptName,
                Version = executable.Script.Version
            },
            OldChannel = scriptExecution.Channel.ToDto(),
            NewChannel = executable.Channel?.ToDto(),
            OldTemperatureController = From(scriptExecution.TemperatureController),
            NewTemperatureController = From(executable.TemperatureController)
        };

        return new ScriptExecutionRestartContextDto
        {
            ScriptExecutionId = request.ScriptExecutionId,
            Executable = executableDto,
            IsStartable = !executableDto.TestCell.FreedEarly && executableDto.NewChannel != null
        }.ToSingleResult();
    }

    // Maps a temperature controller reference to its restart DTO, keeping id and name; null stays
    // null.
    private static ScriptExecutionRestartContextTemperatureController? From(
        ScriptExecutionTemperatureControllerReference? reference
    )
    {
        if (reference == null)
        {
            return null;
        }

        return new()
        {
            TemperatureControllerId = reference.TemperatureControllerId,
            TemperatureControllerName = reference.TemperatureControllerName
        };
    }

    public async Task<ICommandResult> HandleAsync(
        CommandContext<ReexportScriptExecutionsCommand> context
    )
    {
        var request = context.Command;
        var transaction = context.Transaction;
        var cancellationToken = context.CancellationToken;

        // The reexport validators receive the transaction and both repositories; unlike restart,
        // no per-id context is built.
        var validationResult = await _reexportScriptExecutionsCommandValidators.ValidateAsync(
            request,
            [transaction, _scriptExecutionRepository, _scriptExecutionOutputRepository],
            cancellationToken
        ).ConfigureAwait(false);
        context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

        //run
        await _dataCollector.TellAsync(
            new IScriptDataCollector.ReexportScriptExecutionExportsMessage(request.ScriptExecutionIds)
        ).ConfigureAwait(false);

        return CommandResult.Ok();
    }

    public async Task<Guid?> GetDefaultDataViewAsync(
        Guid experimentId,
        Guid scriptId,
        SharedTransaction transaction)
    {
        // The first execution of the experiment using this script is taken, whatever its cell
        // group or test cell.
        var scriptExecutions = await _scriptExecutionRepository.LoadAllByExperimentIdsAsync([experimentId], transaction).ConfigureAwait(false);
        var scriptExecutionId = scriptExecutions.FirstOrDefault(i => i.Script.ScriptId == scriptId);
        if (scriptExecutionId == null)
        {
            return null;
        }

        var dataViews = await _dataViewRepository.LoadForScriptExecutionsAsync([scriptExecutionId.Id], transaction).ConfigureAwait(false);
        // Only a data view of type SingleCell is returned; with none, the result is null.
        return dataViews.FirstOrDefault(i => i.Type == DataViewType.SingleCell)?.Id;
    }

    public async Task<ICommandResult> HandleAsync(
        CommandContext<RetryPatTesterDataImport> context
    )
    {
        var request = context.Command;

        try
        {
            // Unlike the other commands, this one waits for the data collector's answer and
            // returns that result.
            var dataImportResult =
                await _dataCollector.AskAsync<Result<bool>>(
                    new RetryPatTesterDataImportDataCollectorMessage
                    {
                        ScriptExecutionId = request.ScriptExecutionId,
                        IgnoreMissingLineNumbers = request.IgnoreMissingLineNumbers,
                    }
                ).ConfigureAwait(false);
            return dataImportResult.ToCommandResult();
        }
        catch (Exception e)
        {
            // Any exception from the request is returned as a failed command result instead of
            // being thrown.
            return CommandResult.Fail(e, "Retry data import failed");
        }
    }
}
