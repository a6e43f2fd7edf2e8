/*
 * Keeps one controller device's connection for the server, along with its settings, its mirrored
 * device state and its connection status, and turns server requests into messages on that
 * connection. The constructor opens a SignalR connection, and CoupleAsync or StartAsync swaps it
 * for a simulated one when the address is "simulated". StartAsync stores the settings and
 * registers OnHandleControllerEventAsync as the callback. That callback sends each incoming event
 * to state mapping, script-execution handling or connection-status handling, or answers it with a
 * device-state request. Mapped changes lead to notifications and to updates of test cells,
 * experiments and temperature controllers in other domains. Most commands check the connection
 * first, and DisposeAsync clears it, so commands after disposal throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using NorraVio.Device.Messages.Controllers;
using NorraVio.Device.Messages.Controllers.Commands;
using NorraVio.Device.Messages.Other;
using NorraVio.Device.Messages.Requests;
using NorraVio.Device.Messages.Scripts.Commands;
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Controller;
using SollaRix.Server.Domain.Controller.AdditionalControllerEvents;
using SollaRix.Server.Domain.Controller.Contract;
using SollaRix.Server.Domain.Controller.Runtime.CrossDomain;
using SollaRix.Server.Domain.Controller.Runtime.Connection;
using SollaRix.Server.Domain.Controller.Runtime.States.Controller;
using SollaRix.Server.Domain.Controller.Runtime.States.ScriptExecutions;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.Utils.Server.StreamControl;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Domain.Controller.Runtime;

/// <summary>
/// Event handlers and several commands read ControllerSettings with the null-forgiving operator, so
/// StartAsync must set the settings before events arrive or before settings-dependent calls such as
/// GetCertificateThumbprintAsync.
/// </summary>
public class RuntimeController : IAsyncDisposable
{
    private readonly INotificationService _notificationService;
    private readonly IControllerTestCellCrossDomainService _controllerTestCellCrossDomainService;
    private readonly ILogger<RuntimeController> _logger;
    private readonly IControllerExperimentCrossDomainService _controllerExperimentCrossDomainService;
    private readonly IControllerTemperatureControllerCrossDomainService _controllerTemperatureControllerCrossDomainService;

    /// <summary>
    /// Nullable because DisposeAsync sets it to null; it is also replaced outright when a simulated
    /// connection is applied.
    /// </summary>
    private IControllerConnection? _connection;
    private IControllerConnectionFactory _connectionFactory;
    private ISystemCommandContextService _systemCommandContextService;
    private ICommandExecutor _commandExecutor;

    /// <summary>
    /// Returns null when there is no connection; otherwise ToList builds a new list of only the
    /// subscriptions of that interface type, so changing the list does not change the connection.
    /// </summary>
    public List<IControllerConnectionSubscription>? Subscriptions => _connection?.Subscriptions.OfType<IControllerConnectionSubscription>().ToList();


    public ControllerSettings? ControllerSettings { get;private set; }
    /// <summary>
    /// The mapper updates this object in place on every state event, and a disconnect maps an empty
    /// snapshot into it.
    /// </summary>
    public ControllerState State { get;  set; } = new();
    /// <summary>
    /// Only HandleConnectionEventsAsync writes to this object; it reflects the most recent
    /// connection event.
    /// </summary>
    public ConnectionState ConnectionState { get; } = new();
    private readonly ControllerStateMapper _controllerStateMapper;
    private readonly ScriptExecutionHandler _scriptExecutionHandler;

    public RuntimeController(INotificationService notificationService, IControllerTestCellCrossDomainService controllerTestCellCrossDomainService, ILogger<RuntimeController> logger, ControllerStateMapper controllerStateMapper, ScriptExecutionHandler scriptExecutionHandler, IControllerExperimentCrossDomainService controllerExperimentCrossDomainService, IControllerTemperatureControllerCrossDomainService controllerTemperatureControllerCrossDomainService, IControllerConnectionFactory connectionFactory, ISystemCommandContextService? systemCommandContextService, ICommandExecutor commandExecutor)
    {
        _notificationService = notificationService;
        _controllerTestCellCrossDomainService = controllerTestCellCrossDomainService;
        _logger = logger;
        _controllerStateMapper = controllerStateMapper;
        _scriptExecutionHandler = scriptExecutionHandler;
        _controllerExperimentCrossDomainService = controllerExperimentCrossDomainService;
        _controllerTemperatureControllerCrossDomainService = controllerTemperatureControllerCrossDomainService;
        _connectionFactory = connectionFactory;
        _systemCommandContextService = systemCommandContextService!;
        _commandExecutor = commandExecutor;
        // Every runtime starts with a SignalR connection; simulated addresses replace it later, in
        // CoupleAsync or StartAsync.
        _connection = connectionFactory.CreateSignalRConnection();
    }

    private async Task MapScriptExecutionEventAsync(ControllerEventArgs args)
    {
        await _scriptExecutionHandler.HandleAsync(args, this).ConfigureAwait(false);
    }

    /// <summary>
    /// Captured before mapping because the mapper changes State; initial is true when State.Server
    /// was still null at the time this event arrived, and it is later passed to
    /// HandleTemperatureControllerAsync.
    /// </summary>
    private async Task MapControllerEventAsync(ControllerEventArgs args)
    {
        var initial = State.Server == null;

        var m = await _controllerStateMapper.MapAsync(args, State, ControllerSettings!.Id, _notificationService).ConfigureAwait(false);
        var result = m;

        // New cells must exist as test cells before the notifications below; ThrowOnError throws
        // on failure, so none of the later steps run for this event.
        if (result.Added.Any())
        {
            (await _controllerTestCellCrossDomainService.EnsureExistsAsync(result.Added).ConfigureAwait(false)).ThrowOnError("Failed creating test cells with pat button");
        }

        // Added and removed cells each go separately to the experiment notification and to the
        // test-cell update notification, each with its own label.
        if (result.Added.Any() || result.Removed.Any())
        {
            await _notificationService.NotifyOnListChangeAsync("UnassignedChannelWithCell", "cell added or removed").ConfigureAwait(false);
            await _controllerExperimentCrossDomainService.NotifyExperimentsOnAutomaticTemperatureControllerAssignmentAsync(result.Added).ConfigureAwait(false);
            await _controllerExperimentCrossDomainService.NotifyExperimentsOnAutomaticTemperatureControllerAssignmentAsync(result.Removed).ConfigureAwait(false);
            await _controllerTestCellCrossDomainService.NotifyOnUpdateAsync("cell added", result.Added).ConfigureAwait(false);
            await _controllerTestCellCrossDomainService.NotifyOnUpdateAsync("cell removed", result.Removed).ConfigureAwait(false);
        }

        // The list notification is sent before the server-side temperature controller records are
        // created or deleted in HandleTemperatureControllerAsync.
        if (result.AddedTemperatureController.Any() || result.RemovedTemperatureController.Any())
        {
            await _notificationService.NotifyOnListChangeAsync("Chamber", "temperature controller added or removed").ConfigureAwait(false);
            await HandleTemperatureControllerAsync(result, initial).ConfigureAwait(false);
        }

        if (result.AssignedTemperatureController.Any() ||
            result.UnassignedTemperatureController.Any())
        {
            // Keeps only channels whose cell has a tag and whose id appears in an assignment or
            // unassignment. For example, a tagged channel that was just assigned is included,
            // while an assigned channel without a cell tag is left out.
            var affectedCells = State.Channels?
                .Where(i => i.Cell is { CellTag: not null })
                .Where(c => result.AssignedTemperatureController.Any(a => a.ChannelId == c.Id) ||
                            result.UnassignedTemperatureController.Any(a => a.ChannelId == c.Id))
                .Select(static i => i.Cell)
                .ToList();
            // When State.Channels is null the query yields null, so an empty list is passed on
            // instead.
            affectedCells ??= [];
            await _controllerExperimentCrossDomainService.NotifyExperimentsOnAutomaticTemperatureControllerAssignmentAsync(affectedCells!).ConfigureAwait(false);
        }

        if (result.AssignedTemperatureController.Any())
        {
            // Each assignment is checked on its own, and every one that names an unknown
            // controller sends its own unassign request, one after the other.
            foreach (var item in result.AssignedTemperatureController)
            {
                // If we are assigning a temperature controller to a channel but the temperature controller does not exist on the server,
                // we need to unassign it. As server is not aware of it.
                if (_controllerTemperatureControllerCrossDomainService.GetTemperatureControllerName(item.TemperatureControllerId) == null)
                {
                    await UnassignTemperatureControllerToChannelAsync(item.ChannelId).ConfigureAwait(false);
                }
            }
        }
    }



    /// <summary>
    /// All steps share one system command context: the changes are applied together only after
    /// every step succeeds, and any exception rolls them back and is rethrown to
    /// MapControllerEventAsync.
    /// </summary>
    private async Task HandleTemperatureControllerAsync(ControllerMappingResult result, bool initial)
    {
        var context = _systemCommandContextService.CreateSystemContext("HandleTemperatureControllerAsync", CancellationToken.None);

        try
        {
            if (result.AddedTemperatureController.Any())
            {
                await _controllerTemperatureControllerCrossDomainService.EnsureBuiltinTemperatureControllerExistAndConnectedAsync(ControllerSettings!.Id, ControllerSettings.Name, result.AddedTemperatureController, context).ConfigureAwait(false);
            }

            // Only built-in controllers (Automatic assignment mode) are deleted on removal. Controllers
            // assigned in other modes are kept on the server.
            if (result.RemovedTemperatureController.Any(i => i.AssignmentMode == TemperatureControllerAssignmentModeDto.Automatic))
            {
                // For example, if three controllers were removed and two of them have Automatic
                // mode, only those two ids are passed for deletion.
                await _controllerTemperatureControllerCrossDomainService.EnsureTemperatureControllerDeletedAsync(ControllerSettings!.Id, result.RemovedTemperatureController.Where(c => c.AssignmentMode == TemperatureControllerAssignmentModeDto.Automatic)
                    .Select(static i => i.TemperatureControllerId).ToArray(), context).ConfigureAwait(false);
            }

            if (initial)
            {
                // Only on the first mapping, passes the ids of every temperature controller now in
                // State, or an empty array when that list is null.
                await _controllerTemperatureControllerCrossDomainService.EnsureBuiltinOtherTemperatureControllerDeletedAndConnectedAsync(ControllerSettings!.Id, State.TemperatureControllers?.Select(static i => i.TemperatureControllerId).ToArray() ?? [], context).ConfigureAwait(false);
            }

            await _systemCommandContextService.ApplySystemCommandChangesAsync(context).ConfigureAwait(false);
        }
        catch (Exception)
        {
            await _systemCommandContextService.RollbackSystemCommandChangesAsync(context).ConfigureAwait(false);
            throw;
        }
    }

    /// <summary>
    /// AvailableVersion and DisconnectionReason are cleared first so values from an earlier event
    /// do not carry over. Each branch then sets the remaining fields for its event type and sends a
    /// Controller update notification.
    /// </summary>
    private async Task HandleConnectionEventsAsync(IConnectionEvents connectionEvent)
    {
        ConnectionState.AvailableVersion = null;
        ConnectionState.DisconnectionReason = null;

        // A connect clears all disconnection reasons, records the controller's start id, and then
        // lets the script-execution handler react to the controller coming up.
        if (connectionEvent is ConnectedEvent connected)
        {
            ConnectionState.IsNetworkConnected = true;
            ConnectionState.DisconnectionReason = null;
            ConnectionState.DisconnectionReasons = [];
            ConnectionState.ControllerStartId = connected.StartId;

            await _notificationService.NotifyOnUpdateAsync("Controller", ControllerSettings!.Id, "ConnectedEvent").ConfigureAwait(false);
            await _scriptExecutionHandler.HandleControllerUpAsync(this).ConfigureAwait(false);
        }

        if (connectionEvent is DisconnectedEvent disconnectedEvent)
        {
            ConnectionState.IsNetworkConnected = false;
            ConnectionState.ControllerStartId = null;
            ConnectionState.DisconnectionReasons = [ControllerDisconnectionReasons.NoNetworkConnection];
            // Set default reason in case no exception is available
            ConnectionState.DisconnectionReason = disconnectedEvent.Exception.GetExceptionReason("PAT-Tester connection lost");

            // Maps an empty complete snapshot so the mapper treats all channels and temperature
            // controllers as gone. The mapping result is not used here, so the cross-domain steps
            // in MapControllerEventAsync do not run for it.
            await _controllerStateMapper.MapAsync(new ControllerEventArgs(new CompleteControllerDto()
            {
                TemperatureControllers = [],
                Channels = [],
            }), State, ControllerSettings!.Id, _notificationService).ConfigureAwait(false);
            await _notificationService.NotifyOnUpdateAsync("Controller", ControllerSettings!.Id, "DisconnectedEvent").ConfigureAwait(false);
        }

        // A decoupled denial clears the mirrored state the same way as a disconnect, but it
        // records the Decoupled reason with a fixed message.
        if (connectionEvent is ConnectionDeniedDueToDecoupledEvent)
        {
            ConnectionState.IsNetworkConnected = false;
            ConnectionState.ControllerStartId = null;
            ConnectionState.DisconnectionReasons = [ControllerDisconnectionReasons.Decoupled];
            ConnectionState.DisconnectionReason = new Reason(ReasonMessage.CreateCustomReason("PAT-Tester is decoupled from this server"));

            await _controllerStateMapper.MapAsync(new ControllerEventArgs(new CompleteControllerDto()
            {
                TemperatureControllers = [],
                Channels = [],
            }), State, ControllerSettings!.Id, _notificationService).ConfigureAwait(false);
            await _notificationService.NotifyOnUpdateAsync("Controller", ControllerSettings!.Id, "ConnectionDeniedDueToDecoupledEvent").ConfigureAwait(false);
        }

        // Unlike a disconnect, a failed connection attempt only updates the connection status and
        // leaves the mirrored State unchanged.
        if (connectionEvent is ConnectionFailedEvent connectionFailedEvent)
        {
            ConnectionState.IsNetworkConnected = false;
            ConnectionState.DisconnectionReasons = [ControllerDisconnectionReasons.NoNetworkConnection];
            ConnectionState.DisconnectionReason = connectionFailedEvent.Exception.GetExceptionReason("PAT-Tester connection failed");
            ConnectionState.ControllerStartId = null;
            await _notificationService.NotifyOnUpdateAsync("Controller", ControllerSettings!.Id, "ConnectionFailedEvent").ConfigureAwait(false);
        }

        if (connectionEvent is ControllerNeedsUpdateEventArgs needsUpdate)
        {
            ConnectionState.IsNetworkConnected = false;
            // Both versions are kept, and the reason text names them. For example, current 1.0 and
            // target 1.2 produce "...needs an update from 1.0 to 1.2".
            ConnectionState.AvailableVersion = new AvailableVersion(needsUpdate.CurrentVersion, needsUpdate.TargetVersion);
            ConnectionState.DisconnectionReasons = [ControllerDisconnectionReasons.UpdateRequired];
            ConnectionState.DisconnectionReason = new Reason(ReasonMessage.CreateCustomReason("PAT-Tester needs an update from " + needsUpdate.CurrentVersion + " to " + needsUpdate.TargetVersion));
            ConnectionState.ControllerStartId = null;
            await _notificationService.NotifyOnUpdateAsync("Controller", ControllerSettings!.Id, "ControllerNeedsUpdateEventArgs").ConfigureAwait(false);
        }

        if (connectionEvent is ControllerHasUntrustedCertificateEventArgs hasUntrustedCertificate)
        {
            ConnectionState.IsNetworkConnected = false;
            ConnectionState.DisconnectionReasons = [ControllerDisconnectionReasons.UntrustedCertificate];
            ConnectionState.DisconnectionReason = hasUntrustedCertificate.Exception.GetExceptionReason("PAT-Tester connection is not trusted");
            ConnectionState.ControllerStartId = null;
            await _notificationService.NotifyOnUpdateAsync("Controller", ControllerSettings!.Id, "ControllerNeedsUpdateEventArgs").ConfigureAwait(false);
        }
    }

    /// <summary>
    /// An ip of "simulated" replaces the connection with a simulated one before coupling; any other
    /// value couples through the current connection.
    /// </summary>
    public async Task<Coupling> CoupleAsync(string ip, string serverHostName)
    {
        if (ip == "simulated")
        {
            ApplySimulatedConnection();
        }

        CheckConnection();
        return await _connection!.CoupleAsync(ip, serverHostName).ConfigureAwait(false);
    }

    public async Task<string?> GetCertificateThumbprintAsync()
    {
        CheckConnection();
        // Uses only the first network address; First throws if the settings have no addresses.
        return await _connection!.GetCertificateThumbprintAsync(ControllerSettings!.NetworkAddresses.First()).ConfigureAwait(false);
    }

    public async Task<Result<bool>> DecoupleAsync()
    {
        CheckConnection();
        return await _connection!.DecoupleAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Throws when there is no connection, which happens after DisposeAsync; commands call it
    /// before they touch _connection.
    /// </summary>
    private void CheckConnection()
    {
        if (_connection == null)
        {
            throw new NullReferenceException();
        }
    }

    public async Task StartAsync(ControllerSettings controllerSettings, string serverHostName)
    {
        CheckConnection();
        // Settings are stored before the simulated check and before the connection starts, because
        // both the check and every event handler read them.
        ControllerSettings = controllerSettings;

        ApplySimulatedConnectionIfNeeded();

        // Registers the event callback; from here on, incoming events can reach the mapping and
        // connection handlers.
        await _connection!.StartAsync(ControllerSettings, serverHostName, OnHandleControllerEventAsync).ConfigureAwait(false);
        await _notificationService.NotifyOnUpdateAsync("Controller", ControllerSettings.Id, "start controller runtime").ConfigureAwait(false);
    }

    private void ApplySimulatedConnectionIfNeeded()
    {
        // Checks only the first network address; First throws if the list is empty.
        if (ControllerSettings?.NetworkAddresses.First() == "simulated")
        {
            ApplySimulatedConnection();
        }
    }

    private void ApplySimulatedConnection()
    {
        // Later commands and StartAsync use the new simulated connection object.
        _connection = _connectionFactory.CreateSimulatedConnection();
    }

    /// <summary>
    /// A failed result is logged and dropped. Routing order matters: an event both handlers could
    /// accept goes to the state mapper, because the mapper is checked first.
    /// </summary>
    private async Task OnHandleControllerEventAsync(Result<ControllerEventArgs> result)
    {
        if (result.HasError)
        {
            _logger.LogError("Failed listening to controller connection with error: {ErrorMessage}", result.ErrorReason?.ToString());
            return;
        }

        var controllerEvent = result.Value;

        if (_controllerStateMapper.CanHandle(controllerEvent))
        {
            await MapControllerEventAsync(controllerEvent).ConfigureAwait(false);
        }
        else if (_scriptExecutionHandler.CanHandle(controllerEvent))
        {
            await MapScriptExecutionEventAsync(controllerEvent).ConfigureAwait(false);
        }
        else if (controllerEvent.Data is not IConnectionEvents)
        {
            // Data that neither handler accepts and that is not a connection event is answered
            // with a GetDeviceState request to the controller.
            await _connection!.TellControllerAsync(new GetDeviceState()).ConfigureAwait(false);
        }
        else if (controllerEvent.Data is IConnectionEvents connectionEvent)
        {
            await HandleConnectionEventsAsync(connectionEvent).ConfigureAwait(false);
        }
        else
        {
            _logger.LogError("Unhandled message from controller: {MessageName}", controllerEvent.Data.GetType().Name);
        }
    }

    public async Task<Result<bool>> ShutdownAsync()
    {
        CheckConnection();
        // Shutdown and factory reset go through the maintenance path rather than the regular
        // controller path.
        return await _connection!.TellMaintenanceAsync(new ShutdownControllerCommand()).ConfigureAwait(false);
    }

    public async Task<IControlledStream> StreamDataAsync(StartStreamData request, IStreamDataResultItemSubscriptionTarget target)
    {
        CheckConnection();
        return await _connection!.StreamDataAsync(request, target).ConfigureAwait(false);
    }

    public async Task<Result<bool>> FactoryResetAsync()
    {
        CheckConnection();
        return await _connection!.TellMaintenanceAsync(new FactoryResetAndRestartControllerCommand()).ConfigureAwait(false);
    }

    /// <summary>
    /// Safe to call twice, because the connection is set to null after disposal and the second call
    /// skips it; later commands then throw in CheckConnection.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        if (_connection != null)
        {
            await _connection.DisposeAsync().ConfigureAwait(false);
            _connection = null;
        }
    }

    public async Task<Result<bool>> ResetChannelAsync(Guid[] channelIds)
    {
        CheckConnection();
        // All given channel ids are reset in one command.
        return await _connection!.AskControllerAsync(new ResetChannelCommand()
        {
            ChannelIds = channelIds,
        }).ConfigureAwait(false);
    }

    public async Task<Result<bool>> SetBuildInTemperatureControllerSetPointTemperatureAsync(Guid temperatureControllerId, double temperature, double? slope)
    {
        CheckConnection();
        var result = await _connection!.AskControllerAsync(new SetTemperatureControllerSetPointTemperature(temperatureControllerId, temperature, slope)).ConfigureAwait(false);
        // An error result is returned unchanged; otherwise Ok(true) is returned whatever value the
        // successful result held.
        if (result.HasError)
        {
            return result;
        }

        return Result.Ok(true);
    }

    public async Task<Result<bool>> SetCurrentTemperatureControllerStateForChannelAndScriptAsync(Guid temperatureControllerId, double? setPointTemperature, double currentTemperature, double? slope)
    {
        CheckConnection();
        // Same result handling as the set-point call: errors pass through unchanged, and success
        // becomes Ok(true).
        var result = await _connection!.AskControllerAsync(new UpdateTemperatureControllerStateForChannelTemperature(temperatureControllerId, setPointTemperature, currentTemperature, slope)).ConfigureAwait(false);
        if (result.HasError)
        {
            return result;
        }

        return Result.Ok(true);
    }

    public async Task<Result<bool>> SetServerStorageCapacityUtilizationAsync(double usage)
    {
        CheckConnection();
        return await _connection!.TellControllerAsync(new SetServerInformationCommand(usage)).ConfigureAwait(false);
    }

    /// <summary>
    /// Checks run in order before anything is sent: the test cell is loaded through a child query
    /// in the caller's context, its tag must not be blank, the channel must exist in the local
    /// State, and the channel must not already have a tag. Each check returns a failed Result
    /// instead of throwing.
    /// </summary>
    public async Task<Result<bool>> AssignTestCellToChannelAsync(Guid channelId, Guid testCellId, ICommandContext context)
    {
        var testCell = (await _commandExecutor.ExecuteChildQueryAsync<GetTestCellQuery, SingleResult<TestCellDto?>>(new GetTestCellQuery
        {
            TestCellId = testCellId
        }, context).ConfigureAwait(false)).Result;

        if (testCell == null)
        {
            return Result.CustomFail<bool>("No Test Cell found for " + testCellId);
        }

        // Convert TestCell into cell
        var cell = new CellDto(testCell.HasPatButton, testCell.CellTag, null, null);
        if (string.IsNullOrWhiteSpace(cell.CellTag))
        {
            return Result.CustomFail<bool>($"Test Cell with id {testCellId} has no cell tag");
        }

        var current = State.Channels?.FirstOrDefault(i => i.Id == channelId);
        if (current == null)
        {
            return Result.CustomFail<bool>("No channel found for " + channelId);
        }

        // For example, if the channel already carries tag A and the new tag is B, the failure
        // names both tags and nothing is sent.
        if (current.Cell?.CellTag != null)
        {
            return Result.CustomFail<bool>($"Channel with id {channelId} has already an assigned cell tag {current.Cell.CellTag} so the new tag {cell.CellTag} can not be assigned");
        }

        CheckConnection();
        return await _connection!.AskControllerAsync(new ManuallyAssignCellInformation(channelId, cell.CellTag)).ConfigureAwait(false);
    }

    /// <summary>
    /// Needs a known channel that currently has a tag, then sends the same assign message with a
    /// null tag to clear it.
    /// </summary>
    public async Task<Result<bool>> UnassignTestCellToChannelAsync(Guid channelId)
    {
        var current = State.Channels?.FirstOrDefault(i => i.Id == channelId);
        if (current == null)
        {
            return Result.CustomFail<bool>("No channel found for " + channelId);
        }

        if (current.Cell?.CellTag == null)
        {
            return Result.CustomFail<bool>($"Channel with id {channelId} has not assigned cell tag to unassigned");
        }

        CheckConnection();
        return await _connection!.AskControllerAsync(new ManuallyAssignCellInformation(channelId, null)).ConfigureAwait(false);
    }

    /// <summary>
    /// Only the channel's existence is checked locally. The command carries the Lua code, the
    /// execution id paired with its attempt, the experiment, cell group and script details, and the
    /// optional temperature controller id and name.
    /// </summary>
    public async Task<Result<bool>> QueueScriptAsync(QueueScriptData data)
    {
        var channel = State.Channels?.FirstOrDefault(i => i.Id == data.ChannelId);
        if (channel == null)
        {
            return Result.CustomFail<bool>("No channel found for " + data.ChannelId);
        }

        CheckConnection();
        return await _connection!.AskControllerAsync(new StartScriptCommand(data.ChannelId, new ScriptWorkConfiguration(data.LuaCode,
            new ScriptExecutionId(data.ScriptExecutionId, data.ScriptExecutionAttempt), data.ExperimentId, data.ExperimentName,
            data.CellGroupId, data.CellGroupName, data.ScriptId, data.ScriptName, data.TemperatureController?.Id,
            data.TemperatureController?.Name, ToStartTemperature(data))
        {
            InputVariables = data.InitialVariables,
        })).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns null when there is no temperature controller or it has no start temperature;
    /// otherwise it copies the temperature and the wait time in minutes.
    /// </summary>
    private static ScriptWorkConfigurationStartTemperature? ToStartTemperature(QueueScriptData data)
    {
        if (data.TemperatureController == null)
        {
            return null;
        }

        if (data.TemperatureController.StartTemperature == null)
        {
            return null;
        }

        return new ScriptWorkConfigurationStartTemperature(data.TemperatureController.StartTemperature.Temperature,
            data.TemperatureController.StartTemperature.WaitInMinutes);
    }

    public async Task<Result<bool>> ExecuteScriptActionAsync(BaseScriptExecutionAction action)
    {
        CheckConnection();
        // Pause and Resume are sent as Lua calls during execution, while abort and stop have their
        // own commands. Any other action type throws ArgumentOutOfRangeException, after the
        // connection check has already run.
        IControllerRequest request = action switch
        {
            AbortScriptExecutionAction => new AbortScriptCommand(new ScriptExecutionId(action.ScriptExecutionId, action.Attempt)),
            PauseScriptExecutionAction => new ExecuteLuaDuringScriptExecutionCommand(new ScriptExecutionId(action.ScriptExecutionId, action.Attempt), "Pause()"),
            ResumeScriptExecutionAction => new ExecuteLuaDuringScriptExecutionCommand(new ScriptExecutionId(action.ScriptExecutionId, action.Attempt), "Resume()"),
            StopScriptExecutionAction => new StopScriptCommand(new ScriptExecutionId(action.ScriptExecutionId, action.Attempt)),
            ExecuteLuaDuringScriptExecutionAction executeLuaDuringScriptExecutionAction => new ExecuteLuaDuringScriptExecutionCommand(new ScriptExecutionId(action.ScriptExecutionId, action.Attempt), executeLuaDuringScriptExecutionAction.Lua),
            _ => throw new ArgumentOutOfRangeException(nameof(action))
        };

        return await _connection!.TellControllerAsync(request).ConfigureAwait(false);
    }

    public async Task<Result<bool>> LiveUpdateScriptAsync(Guid channelId, Guid scriptExecutionId, int scriptExecutionAttempt, string lua)
    {
        // The channel must be known locally, but the update itself is addressed by execution id
        // and attempt, not by channel.
        var current = State.Channels?.FirstOrDefault(i => i.Id == channelId);
        if (current == null)
        {
            return Result.CustomFail<bool>("No channel found for " + channelId);
        }

        CheckConnection();
        return await _connection!.TellControllerAsync(new UpdateScriptCommand(new ScriptExecutionId(scriptExecutionId, scriptExecutionAttempt), lua)).ConfigureAwait(false);
    }

    public async Task<Result<bool>> RequestDeleteDataAsync(Guid scriptExecutionId, int scriptExecutionAttempt, string fileName)
    {
        CheckConnection();
        // A null line number marks the whole file; RequestDeleteDataUntilAsync passes a line
        // number to mark data only up to that line.
        return await _connection!.TellScriptAsync(new MarkScriptDataAsTransferredToServer(new ScriptExecutionId(scriptExecutionId, scriptExecutionAttempt), fileName, null)).ConfigureAwait(false);
    }

    public async Task<Result<bool>> RequestDeleteDataUntilAsync(Guid scriptExecutionId, int scriptExecutionAttempt, string fileName, long untilLineNumber)
    {
        CheckConnection();
        return await _connection!.TellScriptAsync(new MarkScriptDataAsTransferredToServer(new ScriptExecutionId(scriptExecutionId, scriptExecutionAttempt), fileName, untilLineNumber)).ConfigureAwait(false);
    }

    public async Task<ChannelReader<StreamDataResultItem>> StartStreamAsync(StartStreamData message, CancellationToken token)
    {
        // Returns a reader of stream items for the given request; the token is passed to the
        // connection.
        return await _connection!.StartStreamAsync(message, token).ConfigureAwait(false);
    }

    public async Task<Result<bool>> ConfirmErrorOnChannelAsync(Guid channelId)
    {
        CheckConnection();
        // Sends two Lua statements to the one channel: confirm the errors, then send a firmware
        // message whose line carries the no-log comment prefix.
        return await _connection!.TellControllerAsync(new ExecuteLuaCommand(
            [channelId],
            $"ec.ConfirmErrors();\n{"ec.SendFirmwareMessage('ConfirmErrors', '')".PrependNoLogComment()}")).ConfigureAwait(false);
    }

    public async Task<Result<bool>> AssignTemperatureControllerToChannelAsync(Guid channelId, Guid temperatureControllerId)
    {
        CheckConnection();

        // The name comes from the server's temperature controller records. An unknown id throws a
        // plain Exception instead of returning a failed Result.
        var name = _controllerTemperatureControllerCrossDomainService.GetTemperatureControllerName(temperatureControllerId);
        if (name == null)
        {
            throw new Exception($"No temperature controller found for {temperatureControllerId}");
        }

        return await _connection!.AskControllerAsync(new ManuallyAssignTemperatureControllerToChannel(channelId, temperatureControllerId, name)).ConfigureAwait(false);
    }

    /// <summary>
    /// No local checks are made. MapControllerEventAsync also calls this to undo assignments of
    /// controllers the server does not know.
    /// </summary>
    public async Task<Result<bool>> UnassignTemperatureControllerToChannelAsync(Guid channelId)
    {
        CheckConnection();

        return await _connection!.AskControllerAsync(new ManuallyUnassignTemperatureControllerToChannel(channelId)).ConfigureAwait(false);
    }
}
