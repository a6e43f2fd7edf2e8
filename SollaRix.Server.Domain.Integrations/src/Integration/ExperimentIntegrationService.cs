/*
 * Exposes experiments to an integration-facing API by turning reference-based queries and commands
 * (IdRef, NameRef, NewRef, ComplexNameRef) into the id-based commands and cross-domain services of
 * the experiment domain. Where a handler needs them, references are resolved in a fixed order:
 * experiment, then group inside that experiment, then the scripts loaded for that group, then the
 * test cell from its own repository, because each step needs ids from the one before. Queries
 * gather experiments with their scripts, test cells, channels, executions and temperature
 * controllers and map them to DTOs. Most mutating commands delegate to a child command run through
 * the command executor on the caller's context, then record an entity-update or list-change
 * notification. Starting and stopping a single executable return accepted background operations
 * whose work runs later, while restart sends its message to the data collector right away.
 */
using SollaRix.Server.BackgroundOperations;
using SollaRix.Server.BackgroundOperations.Extensions;
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using SollaRix.Server.Domain.Experiments.Definition;
using SollaRix.Server.Domain.Experiments.Definition.Cross;
using SollaRix.Server.Domain.Experiments.Definition.Models;
using SollaRix.Server.Domain.Experiments.Execution.ExecutionControl;
using SollaRix.Server.Domain.Integrations.Contract.Commands;
using SollaRix.Server.Domain.Integrations.Contract.Dtos;
using SollaRix.Server.Domain.Integrations.Contract.Queries;
using SollaRix.Server.Domain.Integrations.Contract.References;
using SollaRix.Server.Domain.Integrations.Integration.Mapping;
using SollaRix.Server.Domain.Integrations.References;
using SollaRix.Server.Domain.Integrations.Extensions;
using SollaRix.Server.Domain.Integrations.Validators;
using SollaRix.Server.Domain.Measurements.Cross;
using SollaRix.Server.Domain.Measurements.DataCollectors;
using SollaRix.Server.Domain.Measurements.Executables;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.TestCells.TestCells.Repositories;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Domain.Measurements.DataCollectors.Messages;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using ExperimentScriptExecution = SollaRix.Server.Domain.Experiments.Execution.ExecutionControl.ExperimentScriptExecution;

namespace SollaRix.Server.Domain.Integrations.Integration;

/// <summary>
/// One class handles every integration query and command for experiments, so the
/// reference-resolution helpers below are shared by all handlers.
/// </summary>
public class ExperimentIntegrationService :
    IExperimentIntegrationService,
    IQueryHandler<GetExecutablesIntegrationQuery, ListResult<IntegrationExecutableDto>>,
    IQueryHandler<ListExperimentsIntegrationQuery, ListResult<IntegrationExperimentDto>>,
    IQueryHandler<GetExperimentIntegrationQuery, SingleResult<IntegrationExperimentDto>>,
    ICommandHandler<StartSingleExecutableIntegrationCommand>,
    ICommandHandler<StopSingleExecutableIntegrationCommand>,
    ICommandHandler<RestartSingleExecutableIntegrationCommand>,
    ICommandHandler<CreateOrUpdateExperimentIntegrationCommand>,
    ICommandHandler<CreateOrUpdateGroupIntegrationCommand>,
    ICommandHandler<AddExperimentCellIntegrationCommand>,
    ICommandHandler<DuplicateExperimentIntegrationCommand>,
    ICommandHandler<DeleteExperimentCellGroupIntegrationCommand>,
    ICommandHandler<DeleteExperimentScriptIntegrationCommand>,
    ICommandHandler<MoveExperimentScriptToPositionIntegrationCommand>,
    ICommandHandler<SetExperimentScriptStartTemperatureIntegrationCommand>,
    ICommandHandler<DeleteExperimentIntegrationCommand>
{
    /// <summary>
    /// Source of experiments by id or by paged search, used by LoadExperimentByRefAsync and the
    /// list and count queries.
    /// </summary>
    private readonly IExperimentRepository _experimentRepository;
    private readonly IExperimentScriptCrossDomainService _experimentScriptCrossDomainService;
    private readonly IExperimentTestCellCrossDomainService _experimentTestCellService;
    private readonly IExperimentControllerCrossDomainService _experimentControllerService;
    private readonly IExperimentScriptExecutionCrossDomainService _experimentScriptExecutionService;
    private readonly IExperimentTemperatureControllerCrossDomainService _experimentTemperatureControllerService;
    private readonly IScriptExecutionExperimentCrossDomainService _scriptExecutionExperimentCrossDomainService;
    /// <summary>
    /// Used by the start background operation (AskAsync, awaiting a Result&lt;Guid&gt;) and by
    /// restart (TellAsync, no reply awaited).
    /// </summary>
    private readonly IScriptDataCollector _scriptDataCollector;
    /// <summary>
    /// Queried directly by ResolveTestCellIdAsync rather than through an experiment-side service,
    /// so a test cell resolves whether or not it belongs to the experiment.
    /// </summary>
    private readonly ITestCellRepository _testCellRepository;
    /// <summary>
    /// Runs the domain commands as child commands of the incoming context; their results decide
    /// each handler's return value.
    /// </summary>
    private readonly ICommandExecutor _commandExecutor;

    public ExperimentIntegrationService(
        IExperimentRepository experimentRepository,
        IExperimentScriptCrossDomainService experimentScriptCrossDomainService,
        IExperimentTestCellCrossDomainService experimentTestCellService,
        IExperimentControllerCrossDomainService experimentControllerService,
        IExperimentScriptExecutionCrossDomainService experimentScriptExecutionService,
        IExperimentTemperatureControllerCrossDomainService experimentTemperatureControllerService,
        IScriptExecutionExperimentCrossDomainService scriptExecutionExperimentCrossDomainService,
        IScriptDataCollector scriptDataCollector,
        ITestCellRepository testCellRepository,
        ICommandExecutor commandExecutor)
    {
        _experimentRepository = experimentRepository;
        _experimentScriptCrossDomainService = experimentScriptCrossDomainService;
        _experimentTestCellService = experimentTestCellService;
        _experimentControllerService = experimentControllerService;
        _experimentScriptExecutionService = experimentScriptExecutionService;
        _experimentTemperatureControllerService = experimentTemperatureControllerService;
        _scriptExecutionExperimentCrossDomainService = scriptExecutionExperimentCrossDomainService;
        _scriptDataCollector = scriptDataCollector;
        _testCellRepository = testCellRepository;
        _commandExecutor = commandExecutor;
    }

    /// <summary>
    /// Returns the executables of one experiment as DTOs, sorted by group name and then test cell
    /// tag.
    /// </summary>
    public async Task<ListResult<IntegrationExecutableDto>> HandleAsync(QueryContext<GetExecutablesIntegrationQuery> context)
    {
        var e = await LoadExperimentByRefAsync(context.Query.ExperimentRef, context.Transaction).ConfigureAwait(false);
        // An unknown name, a NewRef or an id that loads nothing all give an empty list with a zero
        // total rather than an error.
        if (e is null)
        {
            return new ListResult<IntegrationExecutableDto>
            {
                Items = Array.Empty<IntegrationExecutableDto>(),
                TotalCount = 0
            };
        }
        
        var executables = await _scriptExecutionExperimentCrossDomainService
            .GetExecutableAsync(e.Id, context.Transaction)
            .ConfigureAwait(false);
        
        // The sort happens after mapping, so it uses the DTO's GroupName and TestCellTag; for
        // example groups "A" and "B" each with cells "T1" and "T2" come out A/T1, A/T2, B/T1,
        // B/T2.
        var integrationExecutables = executables
            .Select(i => i.ToIntegrationDto())
            .OrderBy(i => i.GroupName)
            .ThenBy(i => i.TestCellTag)
            .ToArray();
        
        // TotalCount equals the number of items returned, because this query is not paged.
        return new ListResult<IntegrationExecutableDto>
        {
            Items = integrationExecutables,
            TotalCount = integrationExecutables.Length
        };
    }

    /// <summary>
    /// The page is loaded and the total is counted in two separate queries. The total counts only
    /// open experiments (not being deleted) that match the same search term.
    /// </summary>
    public async Task<ListResult<IntegrationExperimentDto>> HandleAsync(QueryContext<ListExperimentsIntegrationQuery> context)
    {
        // Both calls pass the same SearchTerm, so the page and the total are filtered by the same
        // text.
        var experiments = await LoadExperimentsAsync(context.Query, context.Transaction).ConfigureAwait(false);
        var total = await CountExperimentsAsync(context.Query, context.Transaction).ConfigureAwait(false);

        // Every related set is loaded once for the whole page rather than per experiment, then
        // joined in memory by ToIntegrationDto.
        var scripts = await _experimentScriptCrossDomainService
            .LoadAllAsync(experiments, true, transaction: context.Transaction).ConfigureAwait(false);
        
        var testCells = await _experimentTestCellService
            .LoadEntitiesByIdsAsync(experiments, context.Transaction).ConfigureAwait(false);

        // Channels are looked up from the test cells loaded above, and temperature controllers
        // from the channel values, so these three loads must stay in this order.
        var channels = await _experimentControllerService.LoadChannelsAsync(testCells).ConfigureAwait(false);

        var executions = await _experimentScriptExecutionService
            .LoadExecutionsAsync(experiments, true, context.Transaction).ConfigureAwait(false);
        
        var temperatureControllers = await _experimentTemperatureControllerService
            .LoadTemperatureControllersAsync(channels.Values).ConfigureAwait(false);

        // Each experiment is mapped against the same shared collections; the order of Items
        // follows the order returned by LoadAllPagedAsync.
        var results = experiments.Select(
                    e => e.ToIntegrationDto(scripts, testCells, channels, executions, temperatureControllers))
                .ToArray();
        return new ListResult<IntegrationExperimentDto>
        {
            Items = results,
            TotalCount = total
        };
    }

    /// <summary>
    /// Builds one experiment DTO with the same related data as the list query, wrapping the single
    /// experiment in a one-element collection for each batch loader.
    /// </summary>
    public async Task<SingleResult<IntegrationExperimentDto>> HandleAsync(QueryContext<GetExperimentIntegrationQuery> context)
    {
        var experiment = await LoadExperimentByRefAsync(context.Query.Ref, context.Transaction).ConfigureAwait(false);
        // Any reference that does not resolve, including a NewRef, yields the empty result instead
        // of an error.
        if (experiment is null) { return SingleResult<IntegrationExperimentDto>.Empty; }

        // Same dependency chain as the list query: test cells, then channels from them, then
        // temperature controllers from the channels.
        var testCells = await _experimentTestCellService
            .LoadEntitiesByIdsAsync([experiment], context.Transaction).ConfigureAwait(false);

        var channels = await _experimentControllerService.LoadChannelsAsync(testCells).ConfigureAwait(false);

        var scripts = await _experimentScriptCrossDomainService
            .LoadAllAsync([experiment], true, transaction: context.Transaction).ConfigureAwait(false);

        var executions = await _experimentScriptExecutionService.LoadExecutionsAsync([experiment], true, context.Transaction).ConfigureAwait(false);
        
        var temperatureControllers = await _experimentTemperatureControllerService
            .LoadTemperatureControllersAsync(channels.Values).ConfigureAwait(false);
        
        return experiment.ToIntegrationDto(
            scripts,
            testCells,
            channels,
            executions,
            temperatureControllers);
    }

    /// <summary>
    /// Applies paging defaults when the query omits them: no search term becomes an empty string, a
    /// missing page becomes index 0 with 20 items.
    /// </summary>
    private async Task<Experiment[]> LoadExperimentsAsync(
        ListExperimentsIntegrationQuery request,
        SharedTransaction transaction)
    {
        return await _experimentRepository.LoadAllPagedAsync(
            request.SearchTerm ?? string.Empty,
            request.Page?.PageIndex ?? 0,
            request.Page?.PageSize ?? 20,
            transaction: transaction).ConfigureAwait(false);
    }

    private async Task<long> CountExperimentsAsync(
        ListExperimentsIntegrationQuery request,
        SharedTransaction transaction)
    {
        // Only experiments in the Open state are counted, so the total can differ from what
        // LoadAllPagedAsync would page through.
        return await _experimentRepository.CountByStateAsync(
            states: [ExperimentState.Open],
            searchTerm: request.SearchTerm ?? string.Empty,
            transaction).ConfigureAwait(false);
    }

    /// <summary>
    /// Central lookup used by every handler; it returns null instead of throwing so callers decide
    /// whether a missing experiment is an error, an empty result or a create.
    /// </summary>
    private async Task<Experiment?> LoadExperimentByRefAsync(Ref experimentRef, SharedTransaction transaction)
    {
        switch (experimentRef)
        {
            case IdRef ir:
                return await _experimentRepository.LoadAsync(ir.Value, transaction).ConfigureAwait(false);
            case NameRef nr:
                // The name is used as a search term limited to the first 100 hits, and only an
                // exact, case-sensitive name match among them is returned; an experiment that
                // matches but falls outside those 100 is not found.
                return (await _experimentRepository.LoadAllPagedAsync(nr.Value, 0, 100, transaction).ConfigureAwait(false))
                    .FirstOrDefault(e => e.Name == nr.Value);
            // NewRef explicitly means no existing experiment, which lets create-or-update paths
            // create one.
            case NewRef _:
                return null;
            default:
                // Any other Ref subtype, such as ComplexNameRef, is rejected here; composite
                // references go through ResolveSingleExecutableTargetAsync instead.
                throw new NotSupportedException($"Unsupported reference type: {experimentRef.GetType().Name}");
        }
    }
    
    /// <summary>
    /// Creates an experiment when the reference resolves to nothing and otherwise updates the
    /// resolved one, decided only by whether ExperimentId is null.
    /// </summary>
    public async Task<ICommandResult> HandleAsync(CommandContext<CreateOrUpdateExperimentIntegrationCommand> context)
    {
        var transaction = context.Transaction;
        var cmd = context.Command;

        // Checked before any lookup, so a blank or whitespace name fails validation without
        // touching the repository.
        if (string.IsNullOrWhiteSpace(cmd.Name))
        {
            return CommandResult.ValidationFailed(
                "Name is required",
                nameof(CreateOrUpdateExperimentIntegrationCommand),
                "name");
        }
        
        var e = await LoadExperimentByRefAsync(cmd.Ref, transaction).ConfigureAwait(false);
        // A NameRef that finds nothing must carry the same name as the command; with NameRef "A"
        // and Name "B" and no experiment "A" this throws, while an existing "A" would be renamed
        // to "B".
        ValidateNameRefConflict(cmd, e is not null);

        var result = await _commandExecutor.ExecuteChildCommandAsync(
            new CreateOrUpdateExperimentCommand
            {
                ExperimentId = e?.Id,
                Name = cmd.Name,
                Description = cmd.Description ?? string.Empty
            }, context).ConfigureAwait(false);
        
        // Child-command errors are handed back unchanged, before any notification is added.
        if(result.HasError) { return result; }

        // The child command is expected to finish synchronously with an entity id; an accepted
        // (queued) result or any other result type is treated as a programming error and thrown.
        switch (result)
        {
            case AcceptedCommandResult a:
                throw new InvalidOperationException("AcceptedCommandResult should not be returned on CreateOrUpdateExperimentCommand");
            case EntityCommandResult er:
                // The notification uses the id returned by the child command, which for a create
                // is the new experiment's id.
                context.Notifications.AddEntityUpdate(nameof(Experiment), er.EntityId,
                    nameof(CreateOrUpdateExperimentIntegrationCommand));

                return er; 
            default:
                throw new ArgumentOutOfRangeException(nameof(result));
        }
    }

    /// <summary>
    /// Resolves the four references, checks that a matching executable exists, and returns an
    /// accepted background job instead of starting it inline.
    /// </summary>
    public async Task<ICommandResult> HandleAsync(CommandContext<StartSingleExecutableIntegrationCommand> context)
    {
        var cmd = context.Command;
        var transaction = context.Transaction;

        // LOAD EXPERIMENT
        var e = await LoadExperimentByRefAsync(cmd.ExperimentRef, transaction).ConfigureAwait(false);
        // From here on the resolved experiment is used instead of the possibly-null e.
        var resolvedExperiment = e.ThrowNotFoundForRefIfNull(cmd.ExperimentRef);
        var experimentId = resolvedExperiment.Id;

        // LOAD GROUP
        var groupId = ReferenceResolver.ResolveGroup(cmd.GroupRef, resolvedExperiment);
        
        // LOAD SCRIPT
        var scripts = await _experimentScriptCrossDomainService.LoadAllAsync(resolvedExperiment.Id, groupId, transaction).ConfigureAwait(false);
        // Scripts are loaded for this group only, so the script reference is resolved within the
        // group chosen above.
        var scriptId = ReferenceResolver.ResolveScript(cmd.ScriptRef, resolvedExperiment.Id, groupId, resolvedExperiment, scripts);

        // LOAD TEST CELL (straight from repository)
        var testCellId = await ResolveTestCellIdAsync(cmd.TestCellRef, transaction).ConfigureAwait(false);

        // The executable is looked up by the combination of experiment, group, test cell and
        // script ids.
        var executable = await _scriptExecutionExperimentCrossDomainService
            .GetSpecificExecutableAsync(resolvedExperiment.Id, groupId, testCellId, scriptId, false, transaction)
            .ConfigureAwait(false);
        
        // A missing executable is reported as a validation failure tied to the experimentRef field
        // rather than an exception.
        if (executable is null)
        {
            return CommandResult.ValidationFailed(
                "Executable not found or not startable for provided references",
                nameof(StartSingleExecutableIntegrationCommand),
                "experimentRef");
        }
        
        // The resolved ExecutableScript becomes the operation's parameter, so the background work
        // needs no further lookups.
        var backgroundJob = new OperationCommand<ExecutableScript>
        {
            Description = "Starting single executable",
            Parameter = executable,
            Work = OperationStartSingleExecutableAsync
        };

        // The notification is recorded when the job is accepted, before the background work has
        // run.
        context.Notifications.AddEntityUpdate(nameof(Experiment), experimentId, nameof(StartSingleExecutableIntegrationCommand));

        return AcceptedCommandResult.Accept(backgroundJob);
    }
    
    /// <summary>
    /// Background work for starting: asks the data collector to start the executable and returns
    /// the id from its reply as the operation's entity.
    /// </summary>
    private async Task<BackgroundOperationResult> OperationStartSingleExecutableAsync(IBackgroundOperationContext<ExecutableScript> context)
    {
        try
        {
            context.Logger.LogInfo("Starting script executable");

            var startResult = await _scriptDataCollector
                .AskAsync<Result<Guid>>(new StartSingleExecutableMessage(context.Parameter))
                .ConfigureAwait(false);

            // An error result is logged or thrown here; a thrown error lands in the catch below,
            // so Value is read only on success.
            await context.LogOrThrowFromResultAsync(startResult).ConfigureAwait(false);
            return BackgroundOperationResult.Entity(startResult.Value);

        }
        catch (Exception e)
        {
            // State is signalled as changed before the failure is returned, so observers refresh
            // even when the start fails.
            await context.StateHasChangedAsync().ConfigureAwait(false);
            return BackgroundOperationResult.Fail(e.GetExceptionReason("Failed starting script executable"));
        }
    }

    /// <summary>
    /// Finds the executions of one executable that can still be stopped and queues a background job
    /// to stop them.
    /// </summary>
    public async Task<ICommandResult> HandleAsync(CommandContext<StopSingleExecutableIntegrationCommand> context)
    {
        var cmd = context.Command;
        var transaction = context.Transaction;
        
        // The target comes from a four-part ComplexNameRef; resolution throws before anything is
        // queued when a part does not resolve.
        var (experimentId, scriptId, testCellId) = await ResolveSingleExecutableTargetAsync(cmd.Ref, transaction).ConfigureAwait(false);

        // FIND MATCHING EXECUTION ROW in this experiment
        var executions = await _experimentScriptExecutionService
            .LoadExecutionsAsync([experimentId], false, transaction).ConfigureAwait(false);

        // All matching stoppable executions are kept, not just one; an empty array still produces
        // a job, which then does nothing and reports success.
        var execution = executions
            .Where(e => e.ScriptId == scriptId
                        && e.TestCellId == testCellId
                        && e.ScriptExecutionState.IsStoppable())
            .ToArray();

        // Enqueue stop OPERATION (SINGLE)
        var backgroundJob = new OperationCommand<ExperimentScriptExecution[]>
        {
            Description = "Stopping single executable",
            Parameter = execution,
            Work = OperationStopSingleExecutableAsync
        };

        context.Notifications.AddEntityUpdate(nameof(Experiment), experimentId, nameof(StopSingleExecutableIntegrationCommand));

        return AcceptedCommandResult.Accept(backgroundJob);
    }

    /// <summary>
    /// Stops the executions one at a time in array order, awaiting each stop before the next.
    /// </summary>
    private async Task<BackgroundOperationResult> OperationStopSingleExecutableAsync(IBackgroundOperationContext<ExperimentScriptExecution[]> context)
    {
        var execution = context.Parameter;
        foreach (var item in execution)
        {
            context.Logger.LogInfo($"Stopping script execution {item.ScriptExecutionId}...");
            await _experimentScriptExecutionService.StopScriptActionAsync(item.ControllerId, item.ScriptExecutionId).ConfigureAwait(false);
            context.Logger.LogInfo($"Script execution {item.ScriptExecutionId} stopped");
            // State change is signalled after every single stop, so progress is visible per
            // execution rather than only at the end.
            await context.StateHasChangedAsync().ConfigureAwait(false);
        }

        return BackgroundOperationResult.Success();
    }

    /// <summary>
    /// Restarts the most recent execution of one executable, sending the request straight to the
    /// data collector rather than queuing a background job.
    /// </summary>
    public async Task<ICommandResult> HandleAsync(CommandContext<RestartSingleExecutableIntegrationCommand> context)
    {
        var cmd = context.Command;
        var transaction = context.Transaction;
        
        // Resolve single executable references
        var (experimentId, scriptId, testCellId) = await ResolveSingleExecutableTargetAsync(cmd.Ref, transaction).ConfigureAwait(false);

        // Find matching execution rows
        var executions =
            await _experimentScriptExecutionService.LoadExecutionsAsync([experimentId], false, transaction).
                ConfigureAwait(false);

        // The execution with the highest Position among those for this script and test cell is
        // chosen, whatever its state; with positions 0, 1 and 2 the one at 2 is restarted.
        var scriptExecutionId = executions
            .Where(e => e.ScriptId == scriptId && e.TestCellId == testCellId)
            .MaxBy(e => e.Position)?.ScriptExecutionId;

        // MaxBy returns null on an empty sequence, so no matching execution yields a custom
        // failure instead of a message.
        if (scriptExecutionId is null)
        {
            return CommandResult.CustomFail("No script execution found to restart for the provided references");
        }

        // Restart single occurrence
        await _scriptDataCollector.TellAsync(
                new RestartScriptExecution(scriptExecutionId.Value)).
            ConfigureAwait(false);

        // Returns Ok once the message is sent; the result of the restart itself is not awaited
        // here.
        return CommandResult.Ok();
    }
    
    /// <summary>
    /// Turns a composite name reference into the ids needed to locate executions, using the same
    /// resolution order as the start command.
    /// </summary>
    private async Task<(Guid experimentId, Guid scriptId, Guid testCellId)> ResolveSingleExecutableTargetAsync(
        ComplexNameRef executableRef,
        SharedTransaction transaction)
    {
        // Validate specific format for single executable: [ExperimentName, GroupName, ScriptName, TestCellName]
        string experimentName;
        string groupName;
        string scriptName;
        string testCellName;
        
        // The list pattern matches only exactly four elements, for example ["Exp1", "Group1",
        // "ScriptA", "Cell7"]; three or five elements throw.
        if (executableRef.Value is [var en, var g, var s, var tc])
        {
            experimentName = en;
            groupName = g;
            scriptName = s;
            testCellName = tc;
        }
        else
        {
            throw new ArgumentException(
                "ComplexNameRef for a single executable must contain exactly 4 elements: [ExperimentName, GroupName, ScriptName, TestCellName]",
                nameof(executableRef));
        }

        // 1. Resolve Experiment
        var e = await LoadExperimentByRefAsync(NameRef.From(experimentName), transaction).ConfigureAwait(false);
        // The not-found error reports the whole composite reference rather than just the
        // experiment name.
        var resolvedExperiment = e.ThrowNotFoundForRefIfNull(executableRef);

        // 2. Resolve Group
        var gr = NameRef.From(groupName);
        // The group name is wrapped as a NameRef so the shared group resolver can be reused.
        var groupId = ReferenceResolver.ResolveGroup(gr, resolvedExperiment);

        // 3. Resolve Script
        var scripts = await _experimentScriptCrossDomainService
            .LoadAllAsync(resolvedExperiment.Id, groupId, transaction).ConfigureAwait(false);
        // Scripts are loaded for the resolved group before the script name can be matched.
        var scriptId = ReferenceResolver.ResolveScript(NameRef.From(scriptName), resolvedExperiment.Id, groupId, resolvedExperiment, scripts);

        // 4. Resolve Test Cell
        var testCellId = await ResolveTestCellIdAsync(NameRef.From(testCellName), transaction).ConfigureAwait(false);

        // The group id is used only for resolving the script and is not part of the returned
        // tuple.
        return (resolvedExperiment.Id, scriptId, testCellId);
    }
    
    /// <summary>
    /// Creates or updates a cell group inside a resolved experiment; unlike the experiment command,
    /// the experiment itself must already exist.
    /// </summary>
    public async Task<ICommandResult> HandleAsync(CommandContext<CreateOrUpdateGroupIntegrationCommand> context)
    {
        var transaction = context.Transaction;
        var cmd = context.Command;
        
        // A blank name fails validation before the experiment is loaded.
        if (string.IsNullOrWhiteSpace(cmd.Name))
        {
            return CommandResult.ValidationFailed(
                "Name is required",
                nameof(CreateOrUpdateGroupIntegrationCommand),
                "name");
        }

        // LOAD Experiment in Integration Service
        var e = await LoadExperimentByRefAsync(cmd.ExperimentRef, transaction).ConfigureAwait(false);
        
        var resolvedExperiment = e.ThrowNotFoundForRefIfNull(cmd.ExperimentRef);

        // The group is resolved from the command's own Ref; whether that id belongs to an existing
        // group is checked on the next line.
        var groupId = ReferenceResolver.ResolveGroup(cmd.Ref, resolvedExperiment);
        
        // A group counts as existing only if its resolved id is among the experiment's Groups;
        // otherwise a NameRef with a different name than the command throws.
        ValidateNameRefConflict(cmd, resolvedExperiment is not null && resolvedExperiment.Groups.Any(g => g.Id == groupId));

        var result = await _commandExecutor.ExecuteChildCommandAsync(
            new CreateOrUpdateExperimentCellGroupCommand
            {
                ExperimentId = resolvedExperiment.Id,
                ExperimentCellGroupId = groupId,
                CellGroupName = cmd.Name,
                Description = cmd.Description
            }, context).ConfigureAwait(false);
        
        if(result.HasError) { return result; }

        // Same contract as the experiment create-or-update: only a synchronous entity result is
        // accepted.
        switch (result)
        {
            case AcceptedCommandResult a:
                throw new InvalidOperationException("AcceptedCommandResult should not be returned on CreateOrUpdateExperimentCellGroupCommand");
            case EntityCommandResult er:
                // The notification passes the child result's EntityId under the Experiment entity
                // name.
                context.Notifications.AddEntityUpdate(nameof(Experiment), er.EntityId,
                    nameof(CreateOrUpdateGroupIntegrationCommand));

                // A new EntityCommandResult is built from the child's id rather than returning the
                // child result itself.
                return EntityCommandResult.Ok(er.EntityId);
            default:
                throw new ArgumentOutOfRangeException(nameof(result));
        }
    }
    

    /// <summary>
    /// Adds one test cell to a group of a resolved experiment through the best-effort add command.
    /// </summary>
    public async Task<ICommandResult> HandleAsync(CommandContext<AddExperimentCellIntegrationCommand> context)
    {
        var transaction = context.Transaction;
        var cmd = context.Command;
        
        // Resolve Experiment
        var e = await LoadExperimentByRefAsync(cmd.ExperimentRef, transaction).ConfigureAwait(false);
        var resolvedExperiment = e.ThrowNotFoundForRefIfNull(cmd.ExperimentRef);
        
        // Resolve Group
        var groupId = ReferenceResolver.ResolveGroup(cmd.GroupRef, resolvedExperiment);
        
        // Resolve Test Cell
        var testCellId = await ResolveTestCellIdAsync(cmd.TestCellRef, transaction).ConfigureAwait(false);
        
        // TestCellIds holds exactly the one resolved cell; DisassembleExisting is always false
        // here, while the release and disassemble-new options come from the command.
        var result = await _commandExecutor.ExecuteChildCommandAsync(
            new AddBestEffortExperimentCellCommand
            {
                ExperimentId = resolvedExperiment.Id,
                ExperimentCellGroupId = groupId,
                TestCellIds = [testCellId],
                TryReleaseFromOtherExperiment = cmd.ReleaseFromOtherExperiment,
                DisassembleNew = cmd.DisassembleIncomingCell,
                DisassembleExisting = false
            }, context).ConfigureAwait(false);

        // Errors from the child command are returned as they are, and no notification is added.
        if (result.HasError)
        {
            return result;
        }

        context.Notifications.AddEntityUpdate(nameof(Experiment), resolvedExperiment.Id, nameof(AddExperimentCellIntegrationCommand));
        return CommandResult.Ok();
    }

    /// <summary>
    /// Resolves a test cell from the test cell repository by id or by exact tag; any other
    /// reference type, including NewRef, is not supported.
    /// </summary>
    private async Task<Guid> ResolveTestCellIdAsync(Ref testCellRef, SharedTransaction transaction)
    {
        switch (testCellRef)
        {
            case IdRef ir:
                var testCell = await _testCellRepository.LoadAsync(ir.Value, transaction).ConfigureAwait(false);
                // The not-found check receives the original reference, so the error names what the
                // caller passed.
                return testCell.ThrowNotFoundForRefIfNull(testCellRef).Id;
            case NameRef nr:
                // Cells are fetched by tag and then matched exactly with a case-sensitive
                // invariant-culture comparison; if several matched, the first is taken.
                var testCells = await _testCellRepository.LoadTestCellsByTagsAsync([nr.Value], transaction).ConfigureAwait(false);
                var first = testCells.FirstOrDefault(i => i.CellTag.Equals(nr.Value, StringComparison.InvariantCulture));
                return first.ThrowNotFoundForRefIfNull(testCellRef).Id;
            default:
                throw new NotSupportedException($"Unsupported reference type: {testCellRef.GetType().Name}");
        }
    }

    /// <summary>
    /// Copies an existing experiment under a new name and description through the duplicate
    /// command.
    /// </summary>
    public async Task<ICommandResult> HandleAsync(CommandContext<DuplicateExperimentIntegrationCommand> context)
    {
        var transaction = context.Transaction;
        var cmd = context.Command;
        
        // The new name is required; the description is passed on as is.
        if (string.IsNullOrWhiteSpace(cmd.Name))
        {
            return CommandResult.ValidationFailed(
                "Name is required",
                nameof(DuplicateExperimentIntegrationCommand),
                "name");
        }
        
        var e = await LoadExperimentByRefAsync(cmd.Ref, transaction).ConfigureAwait(false);
        var resolvedExperiment = e.ThrowNotFoundForRefIfNull(cmd.Ref);

        var result = await _commandExecutor.ExecuteChildCommandAsync(
            new DuplicateExperimentCommand
            {
                ExperimentId = resolvedExperiment.Id,
                NewName = cmd.Name,
                NewDescription = cmd.Description
            }, context).ConfigureAwait(false);
        
        if(result.HasError) { return result; }

        switch (result)
        {
            case AcceptedCommandResult a:
                throw new InvalidOperationException("AcceptedCommandResult should not be returned on DuplicateExperimentCommand");
            case EntityCommandResult er:
                // A duplicate adds a new experiment, so a list-change notification is raised
                // instead of an entity update for a single id.
                context.Notifications.AddListChange(nameof(Experiment), nameof(DuplicateExperimentIntegrationCommand));

                // The returned id is the one from the child result.
                return EntityCommandResult.Ok(er.EntityId);
            default:
                throw new ArgumentOutOfRangeException(nameof(result));
        }
    }

    /// <summary>
    /// Deletes one cell group of a resolved experiment.
    /// </summary>
    public async Task<ICommandResult> HandleAsync(CommandContext<DeleteExperimentCellGroupIntegrationCommand> context)
    {
        var transaction = context.Transaction;
        var cmd = context.Command;
        
        // Resolve Experiment
        var e = await LoadExperimentByRefAsync(cmd.ExperimentRef, transaction).ConfigureAwait(false);
        var resolvedExperiment = e.ThrowNotFoundForRefIfNull(cmd.ExperimentRef);

        // Resolve Group
        var groupId = ReferenceResolver.ResolveGroup(cmd.GroupRef, resolvedExperiment);
        
        // The group id comes from ReferenceResolver.ResolveGroup against the loaded experiment.
        var result = await _commandExecutor.ExecuteChildCommandAsync(
            new DeleteExperimentCellGroupCommand
            {
                ExperimentId = resolvedExperiment.Id,
                ExperimentCellGroupId = groupId
            }, context).ConfigureAwait(false);

        if (result.HasError)
        {
            return result;
        }

        // The notification is an update of the parent experiment, not a deletion notice for the
        // group.
        context.Notifications.AddEntityUpdate(nameof(Experiment), resolvedExperiment.Id, nameof(DeleteExperimentCellGroupCommand));
        return CommandResult.Ok();
    }

    /// <summary>
    /// Deletes one or more experiments in a single child command after resolving every reference.
    /// </summary>
    public async Task<ICommandResult> HandleAsync(CommandContext<DeleteExperimentIntegrationCommand> context)
    {
        var transaction = context.Transaction;
        var cmd = context.Command;

        var experimentIds = new List<Guid>();

        // All references are resolved before anything is deleted, so one unresolvable reference
        // aborts the whole request; three refs produce one delete command carrying three ids.
        foreach (var experimentRef in cmd.Refs)
        {
            var e = await LoadExperimentByRefAsync(experimentRef, transaction).ConfigureAwait(false);
            var resolvedExperiment = e.ThrowNotFoundForRefIfNull(experimentRef);
            experimentIds.Add(resolvedExperiment.Id);
        }

        // Duplicate references are not collapsed, so the same id can appear more than once in
        // ExperimentIds.
        var result = await _commandExecutor.ExecuteChildCommandAsync(
            new DeleteExperimentCommand
            {
                ExperimentIds = experimentIds.ToArray()
            }, context).ConfigureAwait(false);

        if (result.HasError)
        {
            return result;
        }

        // One entity-update notification is added for each resolved id, in the order the
        // references were given.
        foreach (var experimentId in experimentIds)
        {
            context.Notifications.AddEntityUpdate(nameof(Experiment), experimentId, nameof(DeleteExperimentIntegrationCommand));
        }

        return CommandResult.Ok();
    }

    /// <summary>
    /// Moves one script to a zero-based target position in its group by repeating single-step move
    /// commands.
    /// </summary>
    public async Task<ICommandResult> HandleAsync(CommandContext<MoveExperimentScriptToPositionIntegrationCommand> context)
    {
        var transaction = context.Transaction;
        var cmd = context.Command;
        var experiment = await LoadExperimentByRefAsync(cmd.ExperimentRef, transaction).ConfigureAwait(false);

        // A missing experiment here is a validation failure on experimentRef rather than a
        // not-found exception.
        if (experiment is null)
        {
            return CommandResult.ValidationFailed(
                "Experiment was not found for the provided reference",
                nameof(MoveExperimentScriptToPositionIntegrationCommand),
                "experimentRef");
        }

        var resolvedExperiment = experiment.ThrowNotFoundForRefIfNull(cmd.ExperimentRef);

        var groupId = ReferenceResolver.ResolveGroup(cmd.GroupRef, resolvedExperiment);
        var scripts = await _experimentScriptCrossDomainService
            .LoadAllAsync(resolvedExperiment.Id, groupId, transaction).ConfigureAwait(false);
        var scriptId = ReferenceResolver.ResolveScript(
            cmd.ScriptRef,
            resolvedExperiment.Id,
            groupId,
            resolvedExperiment,
            scripts);

        // The current position is the script's index after sorting all scripts of the group by
        // their target Position, so it is zero-based even if stored positions have gaps.
        var orderedScriptIds = scripts
            .OrderBy(s => ((ExperimentScriptTarget)(object)s.Target).Position)
            .Select(s => s.Id)
            .ToArray();
        // IndexOf returns -1 if the script id is not in the list; the validator receives this
        // value as CurrentPosition.
        var currentPosition = Array.IndexOf(orderedScriptIds, scriptId);

        // The validator receives the resolved script id, the group's script ids and count, and the
        // current position, so position checks use freshly loaded data.
        var validationResult = await new MoveExperimentScriptToPositionIntegrationCommandValidator()
            .ValidateAsync(
                cmd,
                new MoveExperimentScriptToPositionIntegrationCommandValidator.MoveExperimentScriptToPositionIntegrationCommandValidationContext
                {
                    ScriptId = scriptId,
                    ExistingScriptIds = scripts.Select(s => s.Id).ToHashSet(),
                    ScriptCount = scripts.Length,
                    CurrentPosition = currentPosition
                }).ConfigureAwait(false);

        // Warnings from validation are collected on the context; this call is where an error
        // result stops the move before any script is moved.
        context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

        // Moving down from index 1 to index 3 runs two MoveExperimentScriptDownCommand calls (i =
        // 1 and 2); each step moves the same script by one.
        if (currentPosition < cmd.Position)
        {
            for (var i = currentPosition; i < cmd.Position; i++)
            {
                var moveDownResult = await _commandExecutor.ExecuteChildCommandAsync(
                    new MoveExperimentScriptDownCommand
                    {
                        ExperimentId = resolvedExperiment.Id,
                        ExperimentCellGroupId = groupId,
                        ExperimentScriptIds = [scriptId]
                    }, context).ConfigureAwait(false);

                // A failing step returns immediately, so earlier steps that succeeded are not
                // undone here.
                if (moveDownResult.HasError)
                {
                    return moveDownResult;
                }
            }
        }
        else if (currentPosition > cmd.Position)
        {
            // Moving up from index 3 to index 0 runs three MoveExperimentScriptUpCommand calls (i
            // = 3, 2 and 1).
            for (var i = currentPosition; i > cmd.Position; i--)
            {
                var moveUpResult = await _commandExecutor.ExecuteChildCommandAsync(
                    new MoveExperimentScriptUpCommand
                    {
                        ExperimentId = resolvedExperiment.Id,
                        ExperimentCellGroupId = groupId,
                        ExperimentScriptIds = [scriptId]
                    }, context).ConfigureAwait(false);

                if (moveUpResult.HasError)
                {
                    return moveUpResult;
                }
            }
        }

        // When the script is already at the requested position no command runs and no notification
        // is added.
        if (currentPosition == cmd.Position)
        {
            return CommandResult.Ok();
        }
        
        context.Notifications.AddEntityUpdate(nameof(Experiment), resolvedExperiment.Id, nameof(MoveExperimentScriptToPositionIntegrationCommand));
        return CommandResult.Ok();
    }

    /// <summary>
    /// Deletes several scripts of one group in a single child command.
    /// </summary>
    public async Task<ICommandResult> HandleAsync(CommandContext<DeleteExperimentScriptIntegrationCommand> context)
    {
        var transaction = context.Transaction;
        var cmd = context.Command;
        var e = await LoadExperimentByRefAsync(cmd.ExperimentRef, transaction).ConfigureAwait(false);
        var resolvedExperiment =
            e.ThrowNotFoundForRefIfNull(cmd.ExperimentRef);

        var groupId = ReferenceResolver.ResolveGroup(cmd.GroupRef, resolvedExperiment);
        var scripts = await _experimentScriptCrossDomainService
            .LoadAllAsync(resolvedExperiment.Id, groupId, transaction).ConfigureAwait(false);
        // Every script reference is resolved against the group's scripts before deleting; one that
        // does not resolve stops the whole request.
        var scriptIds = cmd.ScriptRefs
            .Select(scriptRef =>
                ReferenceResolver.ResolveScript(scriptRef, resolvedExperiment.Id, groupId, resolvedExperiment, scripts))
            .ToArray();
        
        // Call command: DeleteExperimentScriptCommand (experimentId, groupId, experimentScriptIds)
        var result = await _commandExecutor.ExecuteChildCommandAsync(
            new DeleteExperimentScriptCommand
            {
                ExperimentId = resolvedExperiment.Id,
                ExperimentCellGroupId = groupId,
                ExperimentScriptIds = scriptIds,
            }, context).ConfigureAwait(false);

        // Errors are returned without adding the notification.
        if (result.HasError)
        {
            return result;
        }

        context.Notifications.AddEntityUpdate(nameof(Experiment), resolvedExperiment.Id, nameof(DeleteExperimentScriptIntegrationCommand));
        return CommandResult.Ok();
    }

    /// <summary>
    /// Sets or clears the start temperature for several scripts of one group in one child command.
    /// </summary>
    public async Task<ICommandResult> HandleAsync(CommandContext<SetExperimentScriptStartTemperatureIntegrationCommand> context)
    {
        var transaction = context.Transaction;
        var cmd = context.Command;
        var experiment = await LoadExperimentByRefAsync(cmd.ExperimentRef, transaction).ConfigureAwait(false);
        var resolvedExperiment = experiment.ThrowNotFoundForRefIfNull(cmd.ExperimentRef);

        var groupId = ReferenceResolver.ResolveGroup(cmd.GroupRef, resolvedExperiment);
        var scripts = await _experimentScriptCrossDomainService
            .LoadAllAsync(resolvedExperiment.Id, groupId, transaction).ConfigureAwait(false);
        // References are resolved against the scripts of the resolved group, as in the delete
        // command.
        var scriptIds = cmd.ScriptRefs
            .Select(scriptRef =>
                ReferenceResolver.ResolveScript(scriptRef, resolvedExperiment.Id, groupId, resolvedExperiment, scripts))
            .ToArray();

        // Call command: SetExperimentScriptStartTemperatureCommand
        var result = await _commandExecutor.ExecuteChildCommandAsync(
            new SetExperimentScriptStartTemperatureCommand
            {
                ExperimentId = resolvedExperiment.Id,
                ExperimentCellGroupId = groupId,
                ExperimentScriptIds = scriptIds,
                Start = cmd.Start is { } start
                    ? new SetExperimentScriptStartTemperature
                    {
                        Temperature = start.Temperature,
                        WaitInMinutes = start.WaitMinutes
                    }
                    : null
            }, context).ConfigureAwait(false);

        // Unlike most handlers here, the child result is not returned early; warnings are
        // collected on the context and this call decides whether an error stops the handler.
        context.CollectWarningsOrThrowOnError(result);

        // The notification and the Ok result follow only when the call above did not stop the
        // handler.
        context.Notifications.AddEntityUpdate(nameof(Experiment), resolvedExperiment.Id, nameof(SetExperimentScriptStartTemperatureIntegrationCommand));
        return CommandResult.Ok();
    }
    
    /// <summary>
    /// Shared by the experiment and group create-or-update handlers to decide whether a NameRef
    /// plus Name means create or rename.
    /// </summary>
    private void ValidateNameRefConflict(IRefNameCommand command, bool entityExists)
    {
        // If it was NOT found, but user provided a NameRef, the name must strictly match the ref
        if (!entityExists && command.Ref is NameRef nr && !nr.Value.Equals(command.Name, StringComparison.InvariantCulture))
        {
            // Only a NameRef can trigger this: IdRef and NewRef references never throw here, even
            // when nothing was found.
            throw new ArgumentException("Name must match ref value on create. Different name implies rename of an existing entity.");
        }
    }
}
