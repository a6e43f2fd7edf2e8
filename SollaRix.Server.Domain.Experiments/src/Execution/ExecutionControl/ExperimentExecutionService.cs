/*
 * Handles six experiment commands: start, two kinds of stop, pause, resume and running a Lua
 * snippet inside a live script execution. Each HandleAsync runs the command's validators inside
 * the command transaction and passes the result to CollectWarningsOrThrowOnError. It then returns
 * an accepted result that wraps a background operation, and the operation's Work delegate performs
 * the controller calls. The stop handlers load the affected script executions while the
 * transaction is available and hand them to the background work in a tuple. Pause, resume and Lua
 * return on the first action result that has an error, while the start and stop loops log and
 * continue.
 */
using SollaRix.Server.BackgroundOperations;
using SollaRix.Server.BackgroundOperations.Extensions;
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Experiments.Contract;
using SollaRix.Server.Domain.Experiments.Contract.Notifications;
using SollaRix.Server.Domain.Experiments.Definition;
using SollaRix.Server.Domain.Experiments.Definition.Cross;
using SollaRix.Server.Domain.Experiments.Definition.Extensions;
using SollaRix.Server.Domain.Experiments.Validators;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Experiments.Execution.ExecutionControl;

/// <summary>
/// Implements IExperimentExecutionService and one ICommandHandler per command. Each command is
/// paired with one private Operation…Async method that is bound as that command's Work delegate.
/// </summary>
public class ExperimentExecutionService : IExperimentExecutionService,
                                          ICommandHandler<StartExperimentCommand>,
                                          ICommandHandler<StopExperimentCommand>,
                                          ICommandHandler<StopExperiment2Command>,
                                          ICommandHandler<PauseExperimentCommand>,
                                          ICommandHandler<ResumeExperimentCommand>,
                                          ICommandHandler<ExecuteLuaDuringScriptExecutionCommand>
{
    private readonly IExperimentRepository _experimentRepository;
    private readonly IExperimentTestCellCrossDomainService _experimentTestCellService;
    private readonly IExperimentControllerCrossDomainService _experimentControllerService;
    private readonly IExperimentScriptCrossDomainService _experimentScriptCrossDomainService;
    /// <summary>
    /// The validator collection holds the rules for every command handled here. ValidateAsync is
    /// called with the request and an array of context objects, and each handler chooses which
    /// objects that array contains.
    /// </summary>
    private readonly ExperimentCommandValidatorCollection _validator;
    /// <summary>
    /// This is the service that actually creates, loads, stops and sends actions to script
    /// executions. It is the only dependency the background operations use, and every validation
    /// call receives it.
    /// </summary>
    private readonly IExperimentScriptExecutionCrossDomainService _experimentScriptExecutionService;
    private readonly IExperimentStatisticsCrossDomainService _experimentStatisticsService;
    private readonly IExperimentTemperatureControllerCrossDomainService _experimentTemperatureControllerCrossDomainService;

    public ExperimentExecutionService(IExperimentRepository experimentRepository,
        IExperimentTestCellCrossDomainService experimentTestCellService,
        IExperimentControllerCrossDomainService experimentControllerService,
        ExperimentCommandValidatorCollection experimentCommandValidators,
        IExperimentScriptCrossDomainService experimentScriptCrossDomainService,
        IExperimentScriptExecutionCrossDomainService experimentScriptExecutionService,
        IExperimentStatisticsCrossDomainService experimentStatisticsService,
        IExperimentTemperatureControllerCrossDomainService experimentTemperatureControllerCrossDomainService)
    {
        _experimentRepository = experimentRepository;
        _experimentTestCellService = experimentTestCellService;
        _experimentControllerService = experimentControllerService;
        _validator = experimentCommandValidators;
        _experimentScriptCrossDomainService = experimentScriptCrossDomainService;
        _experimentScriptExecutionService = experimentScriptExecutionService;
        _experimentStatisticsService = experimentStatisticsService;
        _experimentTemperatureControllerCrossDomainService = experimentTemperatureControllerCrossDomainService;
    }

    public async Task<ICommandResult> HandleAsync(CommandContext<StartExperimentCommand> context)
    {
        var transaction = context.Transaction;
        var request = context.Command;

        // Collects the experiment ids in the order of request.Experiments so they can be loaded in
        // a single repository call.
        var experimentIds = request.Experiments.Select(i=>i.ExperimentId).ToArray();
        // The exception is thrown only when LoadAllAsync returns null. The message lists the
        // requested ids separated by commas.
        var experiments = await _experimentRepository.LoadAllAsync(experimentIds, transaction).ConfigureAwait(false)
                          ?? throw new Exception("Experiment definition not found for: " + experimentIds.JoinArrayByComma());

        // Start validation gets the widest context: the transaction, the loaded experiments and
        // all six cross-domain services. The other commands pass only the transaction and the
        // script execution service.
        var validationResult =
            await _validator.ValidateAsync(request,
                [
                    transaction, experiments, _experimentControllerService, _experimentScriptCrossDomainService,
                    _experimentTestCellService, _experimentScriptExecutionService, _experimentTemperatureControllerCrossDomainService, _experimentStatisticsService
                ], context.CancellationToken).ConfigureAwait(false);
        // The request returned in the accepted result below is only reached if this call does not
        // throw for the validation result.
        context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());


        // The handler itself starts nothing. OperationStartExperimentAsync receives the same
        // request as its Parameter and does the starting.
        return AcceptedCommandResult.Accept(new OperationCommand<StartExperimentCommand>()
        {
            Description = "Starting experiment", Parameter = request, Work = OperationStartExperimentAsync
        });
    }

    /// <summary>
    /// Runs the start as a background operation, processing the experiments in request order.
    /// </summary>
    private async Task<BackgroundOperationResult> OperationStartExperimentAsync(IBackgroundOperationContext<StartExperimentCommand> context)
    {
        var request = context.Parameter;
        // Experiments are started one at a time. Each entry's cell group and test cell filters
        // narrow which script executions are created for that experiment.
        foreach (var executionsToStart in request.Experiments)
        {
            context.Logger.LogInfo("Starting experiment..");
            var allStartedScripts = await _experimentScriptExecutionService
                .CreateAndStartScriptExecutionsForExperimentAsync(executionsToStart.ExperimentId, executionsToStart.CellGroupsFilter, executionsToStart.TestCellFilter)
                .ConfigureAwait(false);
            // The count falls back to 0 when the returned result or its Value is null. The
            // operation still returns Success.
            context.Logger.LogInfo($"Started {allStartedScripts?.Value?.Length ?? 0} script executions.");
            // Calling StateHasChangedAsync after each experiment publishes progress between
            // iterations instead of only at the end.
            await context.StateHasChangedAsync().ConfigureAwait(false);
        }

        return BackgroundOperationResult.Success();
    }

    public async Task<ICommandResult> HandleAsync(CommandContext<StopExperimentCommand> context)
    {
        var transaction = context.Transaction;
        var request = context.Command;

        var validationResult = await _validator.ValidateAsync(request, [transaction, _experimentScriptExecutionService]
            , context.CancellationToken).ConfigureAwait(false);
        context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

        // The executions are loaded here, inside the command transaction, so the background
        // operation works only on this snapshot and does not query again.
        var executions = await _experimentScriptExecutionService.LoadExecutionsByIdAsync(request.ScriptExecutionIds, transaction).ConfigureAwait(false);
        // Reorders the loaded executions to follow the order of the requested ids. For example,
        // with ids [7, 3] and executions loaded as 3 then 7, the indexes are 1 and 0, so the
        // sorted array is 7 then 3.
        executions = executions.OrderBy(e => request.ScriptExecutionIds.FindIndexOf(id=>id == e.ScriptExecutionId)).ToArray();

        // The tuple carries both the original command and the ordered executions into the
        // background operation.
        return AcceptedCommandResult.Accept(new OperationCommand<(StopExperimentCommand command, ExperimentScriptExecution[] execution)>
        {
            Description = "Stopping experiment"
            , Parameter = (request, executions), Work = OperationStopExperimentAsync
        });
    }

    /// <summary>
    /// Stops the given executions strictly in sequence, using each one's ControllerId and
    /// ScriptExecutionId.
    /// </summary>
    private async Task<BackgroundOperationResult> OperationStopExperimentAsync(IBackgroundOperationContext<(StopExperimentCommand command, ExperimentScriptExecution[] execution)> context)
    {
        var executions = context.Parameter.execution;
        foreach (var execution in executions)
        {
            // No state filter is applied here, unlike the StopExperiment2 path. Every execution in
            // the snapshot gets a stop call.
            await _experimentScriptExecutionService.StopScriptActionAsync(execution.ControllerId, execution.ScriptExecutionId).ConfigureAwait(false);
            // The log line names the script and the cell it ran on, so the operation log shows
            // which cell each stop belonged to.
            context.Logger.LogInfo(execution.ScriptName +" on " + execution.CellTag + " stopped");
            await context.StateHasChangedAsync().ConfigureAwait(false);
        }

        return BackgroundOperationResult.Success();
    }

    public async Task<ICommandResult> HandleAsync(CommandContext<StopExperiment2Command> context)
    {
        var transaction = context.Transaction;
        var request = context.Command;

        var validationResult = await _validator.ValidateAsync(request, [transaction, _experimentScriptExecutionService]
            , context.CancellationToken).ConfigureAwait(false);
        context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

        // load all scriptexecutions of experimentid
        var experimentExecutions = await _experimentScriptExecutionService.LoadExecutionsAsync(request.ExperimentIds, false, transaction).ConfigureAwait(false);
        // The tuple holds every execution loaded for the requested experiment ids. Filtering and
        // ordering are left to the background work.
        return AcceptedCommandResult.Accept(new OperationCommand<(StopExperiment2Command command, ExperimentScriptExecution[] execution)>
        {
            Description = "Stopping experiment", Parameter = (request, experimentExecutions), Work = OperationStopExperiment2Async
        });
    }

    /// <summary>
    /// Stops all stoppable executions of whole experiments, as opposed to the id list used by
    /// StopExperimentCommand.
    /// </summary>
    private async Task<BackgroundOperationResult> OperationStopExperiment2Async(IBackgroundOperationContext<(StopExperiment2Command command, ExperimentScriptExecution[] execution)> context)
    {
        var experimentExecutions = context.Parameter.execution;
        // Executions are stopped in ascending Position. Those whose ScriptExecutionState fails
        // IsStoppable are skipped. For example, positions 3, 1, 2 are stopped in the order 1, 2,
        // 3. The state checked is the one captured when the handler loaded the data.
        foreach (var execution in experimentExecutions.OrderBy(i=>i.Position).Where(e=>e.ScriptExecutionState.IsStoppable()))
        {
            // A debug line before each stop and an info line after it bracket each stop call in
            // the log.
            context.Logger.LogDebug($"Stopping {execution.ScriptName} on {execution.CellTag}...");
            await _experimentScriptExecutionService.StopScriptActionAsync(execution.ControllerId, execution.ScriptExecutionId).ConfigureAwait(false);
            context.Logger.LogInfo(execution.ScriptName +" on " + execution.CellTag + " stopped");
            await context.StateHasChangedAsync().ConfigureAwait(false);
        }

        return BackgroundOperationResult.Success();
    }

    public async Task<ICommandResult> HandleAsync(CommandContext<PauseExperimentCommand> context)
    {
        var transaction = context.Transaction;
        var request = context.Command;

        var validationResult =
            await _validator.ValidateAsync(request, [transaction, _experimentScriptExecutionService]
                , context.CancellationToken).ConfigureAwait(false);
        context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

        return AcceptedCommandResult.Accept(new OperationCommand<PauseExperimentCommand>
        {
            Description = "Pausing experiment", Parameter = request, Work = OperationPauseExperimentAsync
        });
    }

    /// <summary>
    /// Sends a pause action to each target in request order.
    /// </summary>
    private async Task<BackgroundOperationResult> OperationPauseExperimentAsync(IBackgroundOperationContext<PauseExperimentCommand> context)
    {
        var request = context.Parameter;
        foreach (var target in request.ScriptExecutions)
        {
            context.Logger.LogInfo($"Pausing script execution {target.ScriptExecutionId}...");
            // Each action names a controller, a script execution and the specific attempt, taken
            // from the target's ScriptExecutionAttempt.
            var result = await _experimentScriptExecutionService.ExecuteScriptActionAsync(new PauseScriptExecutionAction()
            {
                ControllerId = target.ControllerId
                , ScriptExecutionId = target.ScriptExecutionId
                , Attempt = target.ScriptExecutionAttempt
            }).ConfigureAwait(false);
            // The success message is passed to LogOrThrowFromResultAsync, so both logging and
            // error handling go through this call.
            await context.LogOrThrowFromResultAsync(result, $"Script execution {target.ScriptExecutionId} paused")
                .ConfigureAwait(false);
            // The first failing result ends the operation and later targets are not sent. For
            // example, with three targets where the second fails, the first stays paused and the
            // third is never touched.
            if (result.HasError)
            {
                // The background result is built from the failing action result through
                // SimpleFrom.
                return BackgroundOperationResult.SimpleFrom(result);
            }
        }

        return BackgroundOperationResult.Success();
    }

    public async Task<ICommandResult> HandleAsync(CommandContext<ResumeExperimentCommand> context)
    {
        var transaction = context.Transaction;
        var request = context.Command;

        var validationResult =
            await _validator.ValidateAsync(request, [transaction, _experimentScriptExecutionService]
                , context.CancellationToken).ConfigureAwait(false);
        context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

        return AcceptedCommandResult.Accept(new OperationCommand<ResumeExperimentCommand>
        {
            Description = "Resuming experiment", Parameter = request, Work = OperationResumeExperimentAsync
        });
    }

    /// <summary>
    /// Mirrors the pause operation with ResumeScriptExecutionAction and the same per-target fields.
    /// </summary>
    private async Task<BackgroundOperationResult> OperationResumeExperimentAsync(IBackgroundOperationContext<ResumeExperimentCommand> context)
    {
        var request = context.Parameter;
        foreach (var target in request.ScriptExecutions)
        {
            context.Logger.LogInfo($"Resuming script execution {target.ScriptExecutionId}...");
            var result = await _experimentScriptExecutionService.ExecuteScriptActionAsync(new ResumeScriptExecutionAction()
            {
                ControllerId = target.ControllerId
                , ScriptExecutionId = target.ScriptExecutionId
                , Attempt = target.ScriptExecutionAttempt
            }).ConfigureAwait(false);
            // Reports each target's result before the error check below, the same way the pause
            // path does.
            await context.LogOrThrowFromResultAsync(result, $"Script execution {target.ScriptExecutionId} resumed")
                .ConfigureAwait(false);
            // Resuming also stops at the first error, so targets resumed before the failure stay
            // resumed.
            if (result.HasError)
            {
                return BackgroundOperationResult.SimpleFrom(result);
            }
        }

        return BackgroundOperationResult.Success();
    }

    public async Task<ICommandResult> HandleAsync(CommandContext<ExecuteLuaDuringScriptExecutionCommand> context)
    {
        var transaction = context.Transaction;
        var request = context.Command;

        var validationResult =
            await _validator.ValidateAsync(request, [transaction, _experimentScriptExecutionService]
                , context.CancellationToken).ConfigureAwait(false);
        context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

        return AcceptedCommandResult.Accept(new OperationCommand<ExecuteLuaDuringScriptExecutionCommand>
        {
            Description = "Live Lua Snippet", Parameter = request, Work = OperationExecuteLuaDuringScriptExecutionAsync
        });
    }

    /// <summary>
    /// Sends the same Lua text from the request to every listed script execution, one at a time.
    /// </summary>
    private async Task<BackgroundOperationResult> OperationExecuteLuaDuringScriptExecutionAsync(IBackgroundOperationContext<ExecuteLuaDuringScriptExecutionCommand> context)
    {
        var request = context.Parameter;

        foreach (var target in request.ScriptExecutions)
        {
            // Only the Lua text is shared across targets. Controller, execution id and attempt
            // come from each target.
            var result = await _experimentScriptExecutionService.ExecuteScriptActionAsync(new ExecuteLuaDuringScriptExecutionAction()
            {
                ControllerId = target.ControllerId
                , ScriptExecutionId = target.ScriptExecutionId
                , Lua = request.Lua
                , Attempt = target.ScriptExecutionAttempt
            }).ConfigureAwait(false);
            // Unlike pause and resume, nothing is logged before the action is sent. This call is
            // the only log entry for each target.
            await context.LogOrThrowFromResultAsync(result, "Lua executed")
                .ConfigureAwait(false);
            // A Lua failure on one execution ends the operation, so later executions never receive
            // the snippet.
            if (result.HasError)
            {
                return BackgroundOperationResult.SimpleFrom(result);
            }
        }

        return BackgroundOperationResult.Success();
    }
}
