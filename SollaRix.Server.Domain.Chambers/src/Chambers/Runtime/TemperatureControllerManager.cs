/*
 * Keeps the server's running temperature controllers in memory and answers the commands and
 * queries for them and for their Lua control scripts. StartAsync loads every persisted controller
 * and its script under a system command context, then creates, registers and starts a runtime
 * controller for each. Later create, update and delete commands write through the repositories and
 * then replace, add or dispose the matching entries in the shared in-memory list. Controller
 * queries read from that list and add queued set points from the measurement cross-domain service,
 * while script queries read the repository in their own transaction. Saving a script returns a
 * background operation that restarts the runtime controllers using it.
 */
using System.Diagnostics.CodeAnalysis;
using Autofac;
using SollaRix.Server.BackgroundOperations;
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Chambers.ChamberControlScripts;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts.Requests;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Dtos;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Requests;
using SollaRix.Server.Domain.Chambers.Models;
using SollaRix.Server.Domain.Chambers.Validators;
using SollaRix.Server.Domain.Controllers.Contract.Commands;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Database;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime;

/// <summary>
/// The two repositories hold the persisted controllers and scripts. The runtime factory both
/// resolves a controller's script and builds runtime instances. The command executor runs child
/// commands in the caller's context, and the system context service provides a transaction and
/// notifications for StartAsync, which runs outside any command.
/// </summary>
[SuppressMessage("ReSharper", "UnusedType.Global")]
public class TemperatureControllerManager(
    ITemperatureControllerRepository repository,
    ITransactionFactory transactionFactory,
    TemperatureControllerCommandValidatorCollection temperatureControllerCommandValidators,
    IRuntimeTemperatureControllerFactory runtimeTemperatureControllerFactory,
    ITemperatureControlScriptRepository controlScriptRepository,
    ILogger<TemperatureControllerManager> logger,
    ITemperatureControllerToMeasurementCrossDomainService temperatureControllerToMeasurementCrossDomainService,
    ICommandExecutor commandExecutor,
    ISystemCommandContextService systemCommandContextService)
    : ITemperatureControllerManager,
        IAsyncDisposable,
        ICommandHandler<CreateOrUpdateTemperatureControllerCommand>,
        ICommandHandler<DeleteTemperatureControllerCommand>,
        ICommandHandler<TemperatureControllerSetTemperatureSetPointCommand>,
        IListQueryHandler<ListTemperatureControllers, RuntimeTemperatureControllerDto>,
        ISingleQueryHandler<GetTemperatureController, RuntimeTemperatureControllerDto>,
        ISingleQueryHandler<TemperatureControllerDebugGetTemperatureQuery, TemperatureControllerTestTemperatureGetResultDto>,
        ISingleQueryHandler<TemperatureControllerDebugSetTemperatureCommand, TemperatureControllerTestTemperatureSetResultDto>,
        ICommandHandler<CreateOrUpdateTemperatureControlScriptCommand>,
        ICommandHandler<DeleteChamberControlScriptCommand>,
        ICommandHandler<DuplicateTemperatureControllerScriptCommand>,
        IListQueryHandler<ListTemperatureControllerScripts, TemperatureControlScriptDto>,
        ISingleQueryHandler<GetTemperatureControlScript, TemperatureControlScriptDto>,
        ISingleQueryHandler<GetTemperatureControllerScriptForTemperatureController, TemperatureControlScriptDto>
{
    // Holds one running instance per controller id. Every lookup below matches on
    // TemperatureController.Id, so RestartRuntimeChamberAsync removes the old entry before adding
    // its replacement.
    private readonly List<RuntimeTemperatureController> _temperatureControllers = [];

    // Completes at once. The runtime controllers in the list are disposed only when a restart or
    // delete removes them.
    public ValueTask DisposeAsync()
    {
        return ValueTask.CompletedTask;
    }

    // The first loop loads every controller and its script before any runtime controller is
    // created, so all repository reads share the system transaction. A controller whose script
    // cannot be resolved is logged and skipped rather than stopping startup.
    public async Task StartAsync()
    {
        // The context name identifies this manager as the origin of the system changes.
        // CancellationToken.None means startup cannot be cancelled through the context.
        var context = systemCommandContextService.CreateSystemContext("TemperatureControllerManager", CancellationToken.None);
        try
        {
            var temperatureControllers = new Dictionary<TemperatureController, TemperatureControlScript>();
            var transaction = context.Transaction;

            foreach (var temperatureController in await repository.LoadAllAsync(transaction).ConfigureAwait(false))
            {
                var script = await runtimeTemperatureControllerFactory.LoadScriptAsync(temperatureController, transaction).ConfigureAwait(false);
                if (script == null)
                {
                    logger.LogError("Temperature Control Script not found for {TemperatureControllerName}", temperatureController.Name);
                    continue;
                }

                // The indexer assigns the script, so a controller object that appears twice keeps
                // the last script loaded for it.
                temperatureControllers[temperatureController] = script;
            }


            // Each runtime controller is added to the list before its StartAsync runs, so it can
            // be found by id while it starts.
            foreach (var (temperatureController, script) in temperatureControllers)
            {
                var runtimeController = await runtimeTemperatureControllerFactory.CreateAsync(temperatureController, script).ConfigureAwait(false);
                _temperatureControllers.Add(runtimeController);
                await runtimeController.StartAsync().ConfigureAwait(false);
            }

            // One list-change notification covers the whole startup. It is applied together with
            // the context's changes and is rolled back with them in the catch block.
            context.Notifications.AddListChange(nameof(TemperatureController), nameof(StartAsync));
            await systemCommandContextService.ApplySystemCommandChangesAsync(context).ConfigureAwait(false);
        }
        catch (Exception)
        {
            // The rollback covers the context's changes. The exception is then rethrown, so the
            // caller still sees the startup failure.
            await systemCommandContextService.RollbackSystemCommandChangesAsync(context).ConfigureAwait(false);
            throw;
        }
    }

    // Filters the in-memory list, attaches queued set points, sorts by name and pages the result.
    // TotalCount is the number of filtered items before paging.
    public Task<ListResult<RuntimeTemperatureControllerDto>> HandleAsync(QueryContext<ListTemperatureControllers> context)
    {
        var request = context.Query;
        // The three filters work independently. A null SearchString matches all controllers.
        // OnlyExternal keeps only network connections. OnlyWithManualChannelAssignment drops only
        // built-in connections whose AssignmentMode is not Manual, so network controllers pass it.
        var x = _temperatureControllers
            .Where(c => request.SearchString == null || c.TemperatureController.Name.Like(request.SearchString) || c.TemperatureController.Description.Like(request.SearchString))
            .Where(c => !request.OnlyExternal || c.TemperatureController.Connection.As<NetworkTemperatureControllerConnection>() != null)
            .Where(c => !request.OnlyWithManualChannelAssignment ||
                        c.TemperatureController.Connection.As<BuiltInTemperatureControllerConnection>() == null ||
                        c.TemperatureController.Connection.As<BuiltInTemperatureControllerConnection>()?.AssignmentMode == TemperatureControllerAssignmentMode.Manual     
                        )
            .ToArray();
        // Set points are fetched once for all filtered ids, and each ToDto call picks its own
        // entries from this array.
        var queuedTemperatureRequests = temperatureControllerToMeasurementCrossDomainService.GetNextSetPoints(x.Select(i => i.TemperatureController.Id).ToArray());
        var dtos = x
            .Select(i => i.ToDto(queuedTemperatureRequests))
            .ToArray(); // Has to be currently executed, because execution context of async/await will be lost otherwise -> Causing closed connections.      
        
        if (dtos.Length == 0)
        {
            Console.WriteLine("TODO remove");
        }
        
        // Paging is zero-based: with CurrentPage 2 and PageSize 10, the sorted array skips 20
        // items and returns items 21 to 30.
        return Task.FromResult(new ListResult<RuntimeTemperatureControllerDto>
        {
            ResultItems = dtos
                .OrderBy(dto => dto.TemperatureController.Name)
                .Skip(request.CurrentPage * request.PageSize)
                .Take(request.PageSize)
                .Select(i => i.ToListResultItem())
                .ToArray(),
            TotalCount = dtos.Length
        });
    }

    // Reads from the in-memory list, not the repository, so a controller that StartAsync skipped
    // is returned as empty. The found DTO is linked to the script executions that own its queued
    // set points.
    public Task<SingleResult<RuntimeTemperatureControllerDto>> HandleAsync(QueryContext<GetTemperatureController> context)
    {
        var request = context.Query;
        var activeRequest = temperatureControllerToMeasurementCrossDomainService.GetNextSetPoints([request.TemperatureControllerId]);
        var controller = _temperatureControllers.FirstOrDefault(i => i.TemperatureController.Id == request.TemperatureControllerId)?.ToDto(activeRequest);
        return Task.FromResult(controller == null
            ? SingleResult<RuntimeTemperatureControllerDto>.Empty
            : controller.ToSingleResult().WithConnected("ScriptExecution", activeRequest.Select(i => i.ScriptExecutionId)));
    }

    // Validation receives the transaction and the repository as context objects. Errors throw
    // through CollectWarningsOrThrowOnError, and warnings are kept on the context.
    public async Task<ICommandResult> HandleAsync(CommandContext<CreateOrUpdateTemperatureControllerCommand> context)
    {
        var request = context.Command;
        var transaction = context.Transaction;
        var validationResult = await temperatureControllerCommandValidators.ValidateAsync(request, [transaction, repository], context.CancellationToken)
            .ConfigureAwait(false);
        context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

        // A null TemperatureControllerId creates a new controller with a fresh Guid. A given id
        // either updates that controller or, if the repository does not hold it, creates it under
        // that id.
        var temperatureController = new TemperatureController
        {
            Id = request.TemperatureControllerId ?? Guid.NewGuid(),
            Name = request.Name,
            Connection = request.Connection.ToModel(),
            TemperatureControlScript = request.TemperatureControlScript.ToModel(),
            Description = request.Description
        };

        return await CreateOrUpdateTemperatureControllerInternalAsync(temperatureController, context).ConfigureAwait(false);
    }

    // Shared by the command handler and
    // EnsureBuiltinTemperatureControllerExistAndIsConnectedAsync. It persists the controller,
    // rebuilds its runtime instance and adds a list change for a new controller or an entity
    // update for an existing one.
    private async Task<ICommandResult> CreateOrUpdateTemperatureControllerInternalAsync(TemperatureController temperatureController, ICommandContext context)
    {
        var transaction = context.Transaction;
        // The existing row is read before the write, because after CreateOrUpdateAsync the
        // controller would always be found and isNew would be false.
        var existing = await repository.LoadAsync(temperatureController.Id, transaction).ConfigureAwait(false);
        // The script is resolved from the controller's own script reference before saving. Its
        // null check only happens after the repository write on the next line.
        var script = await runtimeTemperatureControllerFactory.LoadScriptAsync(temperatureController, transaction).ConfigureAwait(false);
        var isNew = existing == null;

        await repository.CreateOrUpdateAsync(temperatureController, transaction).ConfigureAwait(false);

        // A null script throws here, after the repository write and before any runtime change, so
        // the in-memory list keeps the previous instance.
        await RestartRuntimeChamberAsync(isNew, temperatureController, script ?? throw new Exception("Temperature Control Script is empty")).ConfigureAwait(false);

        if (isNew)
        {
            context.Notifications.AddListChange(nameof(TemperatureController), nameof(CreateOrUpdateTemperatureControllerCommand));
        }
        else
        {
            context.Notifications.AddEntityUpdate(nameof(TemperatureController), temperatureController.Id, nameof(CreateOrUpdateTemperatureControllerCommand));
        }

        return EntityCommandResult.Ok(temperatureController.Id);
    }

    // For an existing controller, the old runtime instance is removed and disposed before the new
    // one is created, so two instances with the same id never coexist. For a new controller the
    // lookup is skipped and the instance is simply added and started.
    private async Task RestartRuntimeChamberAsync(bool isNew, TemperatureController temperatureController, TemperatureControlScript script)
    {
        if (!isNew)
        {
            var existingRuntimeController = _temperatureControllers.FirstOrDefault(i => i.TemperatureController.Id == temperatureController.Id);
            if (existingRuntimeController != null)
            {
                _temperatureControllers.Remove(existingRuntimeController);
                await existingRuntimeController.DisposeAsync().ConfigureAwait(false);
            }
        }

        var runtimeController = await runtimeTemperatureControllerFactory.CreateAsync(temperatureController, script).ConfigureAwait(false);
        _temperatureControllers.Add(runtimeController);
        await runtimeController.StartAsync().ConfigureAwait(false);
    }

    // Ids not in the in-memory list are ignored, so controllers that are only in the repository
    // are not deleted here. The command succeeds even when no id matches.
    public async Task<ICommandResult> HandleAsync(CommandContext<DeleteTemperatureControllerCommand> context)
    {
        var request = context.Command;
        // ToArray takes a snapshot, because DeleteInternalAsync removes items from the list being
        // filtered.
        var existingRuntimeController = _temperatureControllers
            .Where(i => request.TemperatureControllerIds.Contains(i.TemperatureController.Id))
            .ToArray();
        await DeleteInternalAsync(existingRuntimeController, context).ConfigureAwait(false);
        
        return CommandResult.Ok();
    }

    // Deletion runs in three steps: each controller is removed from memory, disposed and deleted
    // in the repository; one list change is then recorded; finally channel unassignment runs as a
    // child command per controller. The list change is recorded even for an empty array.
    private async Task DeleteInternalAsync(RuntimeTemperatureController[] existingRuntimeController, ICommandContext context)
    {
        var transaction = context.Transaction;

        foreach (var controller in existingRuntimeController)
        {
            _temperatureControllers.Remove(controller);
            await controller.DisposeAsync().ConfigureAwait(false);

            // The id is read from the disposed instance's model, which is still reachable after
            // DisposeAsync.
            await repository.DeleteAsync(controller.TemperatureController.Id, transaction).ConfigureAwait(false);
        }
        
        context.Notifications.AddListChange(nameof(TemperatureController), nameof(DeleteTemperatureControllerCommand));

        foreach (var runtimeController in existingRuntimeController)
        {
            // ThrowOnError turns a failed child result into an exception, and the catch only logs
            // it. A failed unassignment therefore never fails the delete, and the remaining
            // controllers are still processed.
            try
            {
                (await commandExecutor.ExecuteChildCommandAsync(new UnassignDeletedTemperatureControllerFromChannelsCommand
                    { TemperatureControllerId = runtimeController.TemperatureController.Id }, context).ConfigureAwait(false)).ThrowOnError("Unassign deleted temperature controller from channels");
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to unassign temperature controller from channel");
            }
        }
    }

    // The controller must be running, otherwise an ArgumentException is thrown. Validation
    // receives the controller's script and its queued set points, so limits and conflicts can be
    // checked against them.
    public async Task<ICommandResult> HandleAsync(CommandContext<TemperatureControllerSetTemperatureSetPointCommand> context)
    {
        var request = context.Command;
        var transaction = context.Transaction;
        var temperatureController = _temperatureControllers.FirstOrDefault(i => i.TemperatureController.Id == request.TemperatureControllerId)
                                    ?? throw new ArgumentException($"Temperature controller {request.TemperatureControllerId} not found");
        var queuedTemperatureRequests = temperatureControllerToMeasurementCrossDomainService.GetNextSetPoints([request.TemperatureControllerId]);
        var validationResult = await temperatureControllerCommandValidators.ValidateAsync(request, [transaction, temperatureController.Script, queuedTemperatureRequests], context.CancellationToken)
            .ConfigureAwait(false);
        context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());
        
        // The request is stamped with the current local time. A false return gives a custom
        // failure and skips the entity-update notification.
        if (!await temperatureController.SetTemperatureSetPointAsync(new RequestedTemperatureByScriptOrUser(request.SetPointTemperature, request.MaximumSlope, DateTimeOffset.Now)).ConfigureAwait(false))
        {
            return CommandResult.CustomFail("Failed to set temperature set point");
        }

        context.Notifications.AddEntityUpdate(nameof(TemperatureController), request.TemperatureControllerId, nameof(TemperatureControllerSetTemperatureSetPointCommand));

        // Returns the validation result instead of a plain Ok, so collected warnings reach the
        // caller on success.
        return validationResult.ToCommandResult();
    }

    // Builds a throwaway runtime controller from the posted connection and Lua and calls its
    // set-point method once. It is never added to the list or started. Exceptions become a failed
    // DTO instead of propagating.
    public async Task<SingleResult<TemperatureControllerTestTemperatureSetResultDto>> HandleAsync(QueryContext<TemperatureControllerDebugSetTemperatureCommand> context)
    {
        var request = context.Query;
        var runtimeController = await CreateDummyChamberAsync(request.Connection, request.Lua).ConfigureAwait(false);
        try
        {
            await runtimeController.SetTemperatureSetPointAsync(new RequestedTemperatureByScriptOrUser(request.Temperature, request.MaximumSlope, DateTimeOffset.Now)).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            var logs = runtimeController.GetLog();
            return new TemperatureControllerTestTemperatureSetResultDto
            {
                Logs = ["Failed to call set temperature for debug purposes", ..logs, ..e.GetAllMessages().Reverse()],
                Time = DateTimeOffset.Now,
                Success = false
            };
        }

        return new TemperatureControllerTestTemperatureSetResultDto
        {
            Logs = runtimeController.GetLog(),
            Time = DateTimeOffset.Now,
            Success = true
        };
    }

    // Same throwaway approach as the set test. On success the read result and the runtime log are
    // converted by ToTestDto. On failure, CurrentTemperature is reported as 0 next to the logs.
    public async Task<SingleResult<TemperatureControllerTestTemperatureGetResultDto>> HandleAsync(QueryContext<TemperatureControllerDebugGetTemperatureQuery> context)
    {
        var request = context.Query;
        var runtimeController = await CreateDummyChamberAsync(request.Connection, request.Lua).ConfigureAwait(false);

        try
        {
            var result = await runtimeController.GetTemperatureAsync().ConfigureAwait(false);
            var logs = runtimeController.GetLog();
            return result.ToTestDto(logs);
        }
        catch (Exception e)
        {
            var log = runtimeController.GetLog();
            return new TemperatureControllerTestTemperatureGetResultDto
            {
                Logs = ["Failed to call get temperature for debug purposes", ..log, ..e.GetAllMessages().Reverse()],
                Time = DateTimeOffset.Now,
                CurrentTemperature = 0
            };
        }
    }

    // The model carries a simulated built-in script reference, but the factory receives the posted
    // Lua as the script to run, with fixed limits of 0 to 100.
    private async Task<RuntimeTemperatureController> CreateDummyChamberAsync(NetworkTemperatureControllerConnectionDto connection, string lua)
    {
        var controller = new TemperatureController
        {
            Connection = connection.ToModel(),
            Description = "",
            Name = "Dummy",
            Id = Guid.Empty,
            TemperatureControlScript = new BuiltInTemperatureControlScriptReference
            {
                TemperatureControllerType = TemperatureControllerType.Simulated
            }
        };
        var script = new TemperatureControlScript
        {
            Id = Guid.NewGuid(),
            Name = "Dummy for Test",
            Description = "",
            Lua = lua,
            Settings = new TemperatureControllerScriptSettings
            {
                MinTemperature = 0,
                MaxTemperature = 100
            }
        };
        return await runtimeTemperatureControllerFactory.CreateAsync(controller, script).ConfigureAwait(false);
    }

    #region Template

    // Validates, saves the script and records its notification inside the command. Restarting the
    // running controllers that use the script happens afterwards, in a background operation.
    public async Task<ICommandResult> HandleAsync(CommandContext<CreateOrUpdateTemperatureControlScriptCommand> context)
    {
        var request = context.Command;
        var transaction = context.Transaction;
        var validationResult = await temperatureControllerCommandValidators.ValidateAsync(request, [transaction, controlScriptRepository], context.CancellationToken)
            .ConfigureAwait(false);
        context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

        // The repository is only read when an id was supplied. A null id, or an id the repository
        // does not hold, marks the script as new.
        TemperatureControlScript? existing = null;
        if (request.TemperatureControlScriptId != null)
        {
            existing = await controlScriptRepository.LoadAsync(request.TemperatureControlScriptId.Value, transaction).ConfigureAwait(false);
        }

        var isNew = existing == null;
        var script = new TemperatureControlScript
        {
            Id = request.TemperatureControlScriptId ?? Guid.NewGuid(),
            Name = request.Name,
            Lua = request.Lua,
            Description = request.Description,
            Settings = request.Settings.ToModel()
        };
        await controlScriptRepository.CreateOrUpdateAsync(script, transaction).ConfigureAwait(false);


        if (isNew)
        {
            // Script notifications use the TemperatureController entity name, like the controller
            // handlers in this class.
            context.Notifications.AddListChange(nameof(TemperatureController), nameof(CreateOrUpdateTemperatureControlScriptCommand));
        }
        else
        {
            context.Notifications.AddEntityUpdate(nameof(TemperatureController), script.Id, nameof(CreateOrUpdateTemperatureControlScriptCommand));
        }

        // The tuple passes the request's original id, not script.Id. For a new script without an
        // id this is null, which is what the background filter matches on.
        return AcceptedCommandResult.Accept(new OperationCommand<(bool isNew, Guid? previousScriptId, TemperatureControlScript script)>
        {
            Description = $"Applying temperature control script {script.Name}",
            Parameter = (isNew, request.TemperatureControlScriptId, script),
            Work = OperationCreateOrUpdateTemperatureControlScriptAsync
        });
    }

    // Finds the runtime controllers whose script reference points to previousScriptId and restarts
    // each with the saved script. A failure partway through logs the error and returns a failed
    // result; controllers already restarted stay restarted.
    private async Task<BackgroundOperationResult> OperationCreateOrUpdateTemperatureControlScriptAsync(IBackgroundOperationContext<(bool isNew, Guid? previousScriptId, TemperatureControlScript script)> context)
    {
        try
        {
            var (isNew, previousScriptId, script) = context.Parameter;
            var existingRuntimeController = _temperatureControllers
                .Where(i =>
                {
                    // Controllers without a TemperatureControlScriptReference, such as built-in
                    // references, match only when previousScriptId is null. Referenced controllers
                    // match when their id equals previousScriptId.
                    var reference = i.TemperatureController.TemperatureControlScript.As<TemperatureControlScriptReference>();
                    return reference == null
                        ? previousScriptId == null
                        : reference.TemperatureControlScriptId == previousScriptId;
                })
                .ToArray(); // Calling ToArray because otherwise the enumerable must not be changed
            foreach (var runtimeController in existingRuntimeController)
            {
                // Passing false makes RestartRuntimeChamberAsync dispose and replace the current
                // instance instead of adding a second one.
                await RestartRuntimeChamberAsync(false, runtimeController.TemperatureController, script).ConfigureAwait(false);
            }

            context.Logger.LogInfo($"Applied new temperature control script {script.Name} in active temperature controllers");
            // State changes are published on both paths, so observers see the operation end
            // whether it succeeded or failed.
            await context.StateHasChangedAsync().ConfigureAwait(false);
            return BackgroundOperationResult.Entity(context.Parameter.script.Id);
        }
        catch (Exception e)
        {
            context.Logger.LogError(e, "Failed to apply temperature control script to runtime controllers");
            await context.StateHasChangedAsync().ConfigureAwait(false);
            return BackgroundOperationResult.Fail("Failed to apply temperature control script to runtime controllers");
        }
    }

    // The validators receive both repositories and the ids being deleted. Running controllers are
    // not touched here.
    public async Task<ICommandResult> HandleAsync(CommandContext<DeleteChamberControlScriptCommand> context)
    {
        var request = context.Command;
        var transaction = context.Transaction;
        var validationResult = await temperatureControllerCommandValidators.ValidateAsync(request, [transaction, repository, controlScriptRepository], context.CancellationToken)
            .ConfigureAwait(false);
        context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

        await controlScriptRepository.DeleteManyAsync(request.ChamberControlScriptIds, transaction, false).ConfigureAwait(false);
        context.Notifications.AddListChange(nameof(TemperatureController), nameof(DeleteChamberControlScriptCommand));

        return CommandResult.Ok();
    }

    // Copies the stored script with a requested or new id, clears IsBuiltin so the copy is
    // user-owned, and gives it a free name. A missing source script throws.
    public async Task<ICommandResult> HandleAsync(CommandContext<DuplicateTemperatureControllerScriptCommand> context)
    {
        var request = context.Command;
        var transaction = context.Transaction;
        var script = await controlScriptRepository.LoadAsync(request.TemperatureControllerScriptId, transaction).ConfigureAwait(false);
        if (script == null)
        {
            throw new Exception($"Duplicate temperature script: id {request.TemperatureControllerScriptId} not found");
        }

        // The with expression copies every other member of the record, including Lua and Settings.
        var newScript = script with { Id = request.DuplicateTemperatureControllerScriptId ?? Guid.NewGuid(), IsBuiltin = false };
        newScript.Name = await GetCopyNameAsync(script.Name, transaction).ConfigureAwait(false);

        await controlScriptRepository.CreateOrUpdateAsync(newScript, transaction).ConfigureAwait(false);

        context.Notifications.AddListChange(nameof(TemperatureController), nameof(DuplicateTemperatureControllerScriptCommand));
        return CommandResult.Ok();
    }

    // Returns the name unchanged when it is free. Otherwise it tries numbered suffixes starting at
    // 2: if "Heat" and "Heat (2)" exist, it checks "Heat (2)", then "Heat (3)", and returns "Heat
    // (3)" if that name is free.
    private async Task<string> GetCopyNameAsync(string scriptName, SharedTransaction transaction)
    {
        if (await controlScriptRepository.LoadByNameAsync(scriptName, transaction).ConfigureAwait(false) == null)
        {
            return scriptName;
        }

        var name = scriptName;
        var counter = 1;
        while (await controlScriptRepository.LoadByNameAsync(name = $"{scriptName} ({++counter})", transaction).ConfigureAwait(false) != null) ;
        return name;
    }

    // Query handlers have no command transaction, so each opens its own from the factory, commits
    // after the read and disposes it at the end of the using scope.
    public async Task<ListResult<TemperatureControlScriptDto>> HandleAsync(QueryContext<ListTemperatureControllerScripts> context)
    {
        var request = context.Query;
        using var transaction = transactionFactory.Create();
        var templates = await controlScriptRepository.LoadAllAsync(transaction).ConfigureAwait(false);
        transaction.Commit();
        return new ListResult<TemperatureControlScriptDto>
        {
            ResultItems = templates
                .Where(i => i.Name.Like(request.SearchString) || i.Description.Like(request.SearchString))
                .Select(i => i.ToDto())
                .OrderBy(dto => dto.Name)
                .Skip(request.CurrentPage * request.PageSize)
                .Take(request.PageSize)
                .Select(dto => dto.ToListResultItem())
                .ToArray(),
            TotalCount = templates.Length
        };
    }

    public async Task<SingleResult<TemperatureControlScriptDto>> HandleAsync(QueryContext<GetTemperatureControlScript> context)
    {
        var request = context.Query;
        using var transaction = transactionFactory.Create();
        var template = await controlScriptRepository.LoadAsync(request.TemperatureControlScriptId, transaction).ConfigureAwait(false);
        transaction.Commit();
        // A missing script is passed on as null to the SingleResult return type.
        return template?.ToDto();
    }

    // Reads the controller from the repository rather than the in-memory list, so it also works
    // for controllers that were not started. An unknown id throws, while an unresolved script
    // returns null.
    public async Task<SingleResult<TemperatureControlScriptDto>> HandleAsync(QueryContext<GetTemperatureControllerScriptForTemperatureController> context)
    {
        var request = context.Query;
        using var transaction = transactionFactory.Create();
        var chamber = await repository.LoadAsync(request.TemperatureControllerId, transaction).ConfigureAwait(false);
        if (chamber == null)
        {
            throw new Exception($"Temperature controller {request.TemperatureControllerId} not found");
        }

        var script = await runtimeTemperatureControllerFactory.LoadScriptAsync(chamber, transaction).ConfigureAwait(false);
        transaction.Commit();
        return script?.ToDto();
    }

    #endregion

    #region ITemperatureControllerManager

    // Called with a hardware controller's identity. Creates the built-in temperature controller if
    // it is not running. If it is running, it updates the name and, when the hardware controller
    // id changed, rebuilds the connection and saves. In every case the controller ends up marked
    // as connected.
    public async Task EnsureBuiltinTemperatureControllerExistAndIsConnectedAsync(Guid controllerId, string controllerName, Guid temperatureControllerId, string temperatureControllerName, TemperatureControllerAssignmentMode assignmentMode, TemperatureControllerType type, ICommandContext context)
    {
        var chamber = _temperatureControllers.FirstOrDefault(i => i.TemperatureController.Id == temperatureControllerId);
        if (chamber == null)
        {
            var controller = new TemperatureController
            {
                Id = temperatureControllerId,
                Name = temperatureControllerName,
                Description = "",
                TemperatureControlScript = new BuiltInTemperatureControlScriptReference
                {
                    TemperatureControllerType = type
                },
                Connection = new BuiltInTemperatureControllerConnection
                {
                    ControllerId = controllerId,
                    ControllerName = controllerName,
                    TemperatureControllerId = temperatureControllerId,
                    TemperatureControllerName = temperatureControllerName,
                    AssignmentMode = assignmentMode,
                    TemperatureControllerType = type
                }
            };
            var result = await CreateOrUpdateTemperatureControllerInternalAsync(controller, context).ConfigureAwait(false);
            result.ThrowOnError("Failed to create builtin chamber");
            // The runtime instance is looked up again by the id in the EntityCommandResult, which
            // CreateOrUpdateTemperatureControllerInternalAsync returns on success.
            chamber = _temperatureControllers.First(i => i.TemperatureController.Id == ((EntityCommandResult)result).EntityId);
        }
        else
        {
            // The name is changed on the running model in place. It reaches the repository only
            // when the branch below saves, which requires a built-in connection with a different
            // ControllerId.
            chamber.TemperatureController.Name = temperatureControllerName;
            var connection = chamber.TemperatureController.Connection.As<BuiltInTemperatureControllerConnection>();
            if (connection != null && connection.ControllerId != controllerId)
            {
                chamber.TemperatureController.Connection = new BuiltInTemperatureControllerConnection
                {
                    ControllerId = controllerId,
                    ControllerName = controllerName,
                    TemperatureControllerId = temperatureControllerId,
                    TemperatureControllerName = temperatureControllerName,
                    AssignmentMode = assignmentMode,
                    TemperatureControllerType = type
                };
                (await CreateOrUpdateTemperatureControllerInternalAsync(chamber.TemperatureController, context).ConfigureAwait(false)).ThrowOnError("Failed to update builtin chamber");
            }
        }

        chamber.SetConnectionStateManually(true);
    }

    // Looks up only by chamberId and does nothing if that controller is not running.
    public Task EnsureChamberDisconnectedAsync(Guid controllerId, Guid chamberId)
    {
        var controller = _temperatureControllers.FirstOrDefault(i => i.TemperatureController.Id == chamberId);
        controller?.SetConnectionStateManually(false);
        return Task.CompletedTask;
    }

    // With a null chamberId, every running controller whose built-in connection belongs to
    // controllerId is deleted. Otherwise only the matching chamber is deleted. Each is marked
    // disconnected first.
    public async Task EnsureTemperatureControllerDeletedAsync(Guid controllerId, Guid? chamberId, ICommandContext context)
    {
        if (chamberId == null)
        {
            var existingRuntimeControllers = _temperatureControllers
                .Where(i => i.TemperatureController.Connection.As<BuiltInTemperatureControllerConnection>() is { } c && c.ControllerId == controllerId)
                .ToArray();
            foreach (var runtimeController in existingRuntimeControllers)
            {
                runtimeController.SetConnectionStateManually(false);
                // Deleting one controller per call records a separate list change and a separate
                // unassign child command for each.
                await DeleteInternalAsync([runtimeController], context).ConfigureAwait(false);
            }
        }
        else
        {
            var existingRuntimeController = _temperatureControllers.FirstOrDefault(i => i.TemperatureController.Id == chamberId);
            if (existingRuntimeController != null)
            {
                existingRuntimeController.SetConnectionStateManually(false);
                await DeleteInternalAsync([existingRuntimeController], context).ConfigureAwait(false);
            }
        }
    }

    // Keeps the listed ids and deletes every other running built-in controller of this hardware
    // controller. With A, B and C running and [A] passed, B and C are deleted; an empty array
    // deletes all three.
    public async Task EnsureBuiltinOtherTemperatureControllerDeletedAndConnectedAsync(Guid controllerId, Guid[] existingTemperatureControllerIds, ICommandContext context)
    {
        var existingRuntimeController = _temperatureControllers
            .Where(i => i.TemperatureController.Connection.As<BuiltInTemperatureControllerConnection>() is { } c && c.ControllerId == controllerId)
            .Where(i => !existingTemperatureControllerIds.Contains(i.TemperatureController.Id))
            .ToArray();
        await DeleteInternalAsync(existingRuntimeController, context).ConfigureAwait(false);
    }

    // Null when the controller is not running, even if the repository holds it.
    public string? GetTemperatureControllerName(Guid temperatureControllerId)
    {
        return _temperatureControllers.FirstOrDefault(i => i.TemperatureController.Id == temperatureControllerId)?.TemperatureController.Name;
    }

    // Answers from the running instance, so the pair is the model and script it was last started
    // with, not a fresh repository read.
    public (TemperatureControllerDto chamber, TemperatureControlScriptDto script)? GetTemperatureControlScript(Guid temperatureControllerId)
    {
        var runtime = _temperatureControllers.FirstOrDefault(i => i.TemperatureController.Id == temperatureControllerId);
        if (runtime == null)
        {
            return null;
        }

        return (runtime.TemperatureController.ToDto(), runtime.Script.ToDto());
    }

    #endregion
}
