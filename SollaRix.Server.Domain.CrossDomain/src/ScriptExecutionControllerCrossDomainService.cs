/*
 * Turns measurement-domain script executions into calls on a controller manager, which it resolves
 * through the injected factory inside every public method. Queueing and live updates both prepare
 * the stored Lua code the same way: the weight section is replaced from the test cell's
 * composition fields, then comments are stripped. Live updates also append a warning. Queueing
 * additionally builds an optional temperature controller descriptor, adds field-derived Lua
 * variables and packs everything into QueueScriptData. The other methods forward their arguments
 * unchanged, except the connection overview, which reduces each controller's disconnection reasons
 * to one state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Controller.Runtime;
using SollaRix.Server.Domain.Controller.Runtime.States.Controller;
using SollaRix.Server.Domain.Measurements.Cross;
using SollaRix.Server.Domain.Measurements.Extensions;
using SollaRix.Server.Utils.Server.Extensions;
using SollaRix.Server.Utils.Server.StreamControl;
using NorraVio.Device.Messages.Scripts.Commands;
using static SollaRix.Server.Domain.Measurements.Cross.IScriptExecutionControllerCrossDomainService;

namespace SollaRix.Server.Domain.CrossDomain;

public class ScriptExecutionControllerCrossDomainService : IScriptExecutionControllerCrossDomainService
{
    /// <summary>
    /// Holds a factory rather than a manager, so no manager reference is kept between calls; each
    /// method obtains one at the moment it runs.
    /// </summary>
    private readonly Func<IControllerManager> _controllerManagerFactory;

    public ScriptExecutionControllerCrossDomainService(Func<IControllerManager> controllerManagerFactory)
    {
        _controllerManagerFactory = controllerManagerFactory;
    }

    public async Task QueueOnControllerAsync(Measurements.Models.ScriptExecution scriptExecution, Measurements.Models.ScriptExecutionScript script, Measurements.Models.ScriptExecutionTestCell testCell, Dictionary<string, string> vars)
    {
        // Only the script is checked. scriptExecution is dereferenced for the message, and
        // testCell and its composition are dereferenced just below, so a null in any of these
        // fails with a NullReferenceException instead.
        if (script == null) throw new Exception($"Script in ScriptExecution not found for {scriptExecution.Id}");

        // Same transformation chain as LiveUpdateOnControllerAsync minus the warning, so queued
        // and live-updated code differ only in that appended text.
        var preparedLuaCode = script.Lua.Code
            .ReplaceWeightSection(testCell.Composition.Fields)
            .RemoveLuaComments();

        var controllerManager = _controllerManagerFactory();

        // Stays null when the execution has no temperature controller. When one exists, its
        // StartTemperature may still be null, following the script.
        TemperatureControllerForScript? temperatureController = null;
        if (scriptExecution.TemperatureController != null)
            temperatureController = new TemperatureControllerForScript
            {
                Id = scriptExecution.TemperatureController.TemperatureControllerId,
                Name = scriptExecution.TemperatureController.TemperatureControllerName,
                StartTemperature = ToStartTemperature(script)
            };

        // The field-derived variables go into the caller's dictionary, and that same object, not a
        // copy, becomes InitialVariables. The caller therefore sees whatever the helper adds.
        DynamicFieldsHelper.AddLuaVariablesFromFields(vars, testCell.Composition.Fields);

        var scriptData = new QueueScriptData
        {
            ChannelId = scriptExecution.Channel.ChannelId,
            ScriptExecutionId = scriptExecution.Id,
            ScriptExecutionAttempt = scriptExecution.Attempt,
            ExperimentId = scriptExecution.Experiment.ExperimentId,
            ExperimentName = scriptExecution.Experiment.ExperimentName,
            CellGroupId = scriptExecution.Experiment.ExperimentCellGroupId,
            CellGroupName = scriptExecution.Experiment.ExperimentCellGroupName,
            ScriptId = script.ScriptId,
            ScriptName = script.ScriptName,
            LuaCode = preparedLuaCode,
            TemperatureController = temperatureController,
            InitialVariables = vars
        };

        // Routed by the channel's controller id, while the channel id itself travels inside
        // scriptData.
        await controllerManager
            .QueueScriptAsync(scriptExecution.Channel.ControllerId, scriptData)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Copies only Temperature and WaitInMinutes. Returns null when the script defines no start
    /// temperature, so a temperature controller can be sent without one.
    /// </summary>
    private static TemperatureControllerForScriptStartTemperature? ToStartTemperature(Measurements.Models.ScriptExecutionScript script)
    {
        return script.StartTemperature == null
            ? null
            : new TemperatureControllerForScriptStartTemperature
            {
                Temperature = script.StartTemperature.Temperature,
                WaitInMinutes = script.StartTemperature.WaitInMinutes
            };
    }

    /// <summary>
    /// The action is passed through untouched; its target is whatever the action itself carries.
    /// </summary>
    public async Task ExecuteScriptActionOnControllerAsync(BaseScriptExecutionAction action)
    {
        await _controllerManagerFactory()
            .ExecuteScriptActionAsync(action)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Unlike queueing, no variables or temperature settings are sent, only the re-prepared code
    /// keyed by controller, execution, attempt and channel.
    /// </summary>
    public async Task LiveUpdateOnControllerAsync(Measurements.Models.ScriptExecution scriptExecution, Measurements.Models.ScriptExecutionScript script, Measurements.Models.ScriptExecutionTestCell testCell)
    {
        if (script == null) throw new Exception($"Script in ScriptExecution not found for {scriptExecution.Id}");

        var preparedLuaCode = script.Lua.Code
            .ReplaceWeightSection(testCell.Composition.Fields)
            .RemoveLuaComments()
            .AddScriptUpdatedWarning();

        await _controllerManagerFactory()
            .LiveUpdateScriptAsync(
                scriptExecution.Channel.ControllerId,
                scriptExecution.Id,
                scriptExecution.Attempt,
                scriptExecution.Channel.ChannelId,
                preparedLuaCode)
            .ConfigureAwait(false);
    }

    public async Task RequestDeleteDataAsync(Guid controllerId, Guid scriptExecutionId, int scriptExecutionAttempt, string fileName)
    {
        await _controllerManagerFactory()
            .RequestDeleteDataAsync(controllerId, scriptExecutionId, scriptExecutionAttempt, fileName)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// untilLineNumber is forwarded as given, with no range check here.
    /// </summary>
    public async Task RequestDeleteDataUntilAsync(Guid controllerId, Guid scriptExecutionId, int scriptExecutionAttempt, string fileName, long untilLineNumber)
    {
        await _controllerManagerFactory()
            .RequestDeleteDataUntilAsync(controllerId, scriptExecutionId, scriptExecutionAttempt, fileName, untilLineNumber)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Forwards the channel to its controller; nothing on this side records the confirmation.
    /// </summary>
    public async Task ConfirmErrorOnChannelAsync(Guid controllerId, Guid channelId)
    {
        await _controllerManagerFactory()
            .ConfirmErrorOnChannelAsync(controllerId, channelId)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Computed synchronously and wrapped in a completed task. ToArray forces the mapping to run
    /// now, against the controllers as they are at this call.
    /// </summary>
    public Task<ControllerConnectionInfo[]> GetConnectionOverviewAsync()
    {
        return Task.FromResult(_controllerManagerFactory().GetAllControllers().Select(c =>
            {
                // Example: reasons {NoNetworkConnection, UpdateRequired} give WaitingForUpdate;
                // {NoNetworkConnection} alone gives Disconnected.
                var connectionState = ControllerConnectionState.Connected;
                // Precedence when several reasons are present: UpdateRequired wins over
                // NoNetworkConnection, which wins over any other reason. An empty reason set is the
                // only case reported as Connected.
                if (c.ConnectionState.DisconnectionReasons.Contains(ControllerDisconnectionReasons.UpdateRequired))
                    connectionState = ControllerConnectionState.WaitingForUpdate;
                else if (c.ConnectionState.DisconnectionReasons.Contains(ControllerDisconnectionReasons.NoNetworkConnection))
                    connectionState = ControllerConnectionState.Disconnected;
                else if (c.ConnectionState.DisconnectionReasons.Any())
                    connectionState = ControllerConnectionState.NotRunning;

                return new ControllerConnectionInfo(c.ControllerSettings.Id, c.ControllerSettings.Name, connectionState);
            }).ToArray());
    }

    /// <summary>
    /// Ids come from the manager's database query, so they may include controllers absent from
    /// GetAllControllers.
    /// </summary>
    public async Task<Guid[]> GetAllControllerIdsFromDatabaseAsync()
    {
        return await _controllerManagerFactory()
            .GetAllControllerIdsFromDatabaseAsync()
            .ConfigureAwait(false);
    }

    /// <summary>
    /// The returned stream handle comes straight from the manager; delivery to target is managed
    /// there.
    /// </summary>
    public async Task<IControlledStream> StartDataStreamAsync(StartStreamData request, IStreamDataResultItemSubscriptionTarget target)
    {
        return await _controllerManagerFactory()
            .StartDataStreamAsync(request, target)
            .ConfigureAwait(false);
    }
}
