/*
 * Turns controller messages about script execution on a device channel into commands against
 * experiment cells. HandleAsync picks a branch by message type. Each branch looks up the matching
 * cell in the execution cache by device, by channel and, where needed, by cell state. It then
 * builds a command from the incoming event, sets the cell's aggregate id, channel and device, and
 * passes it to the matching command handler. Script start and script finish also pause the channel
 * on its device connection before the cell command is sent. Every path returns
 * DispatchResult.Default, including the paths where no cell is found.
 */
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentExecutions
{
    public class ExperimentExecutionDeviceHandler : IHandleDeviceEvent
    {
        readonly IHandleCommand<AddScriptProgress> _addScriptProgressCommandHandler;
        /// <summary>
        /// Holds the cells that these messages act on. A lookup by device and channel, with or
        /// without a cell state, gives null or an empty result when no cell matches.
        /// </summary>
        readonly IExperimentExecutionCache _cache;
        readonly IHandleCommand<ExecuteCellCommand> _executeCellCommandHandler;
        readonly IHandleCommand<CompleteScriptInit> _completeScriptInitHandler;
        /// <summary>
        /// Used only to reach a device's connection so its channel can be paused.
        /// </summary>
        readonly IControllerCollection _controllerCollection;
        private readonly ILogger<ExperimentExecutionDeviceHandler> _logger;

        public ExperimentExecutionDeviceHandler(IControllerCollection controllerCollection, IExperimentExecutionCache cache, IHandleCommand<ExecuteCellCommand> executeCellCommandHandler, IHandleCommand<AddScriptProgress> addScriptProgressCommandHandler, IHandleCommand<CompleteScriptInit> completeScriptInitHandler, ILogger<ExperimentExecutionDeviceHandler> logger)
        {
            _controllerCollection = controllerCollection;
            _cache = cache;
            _executeCellCommandHandler = executeCellCommandHandler;
            _addScriptProgressCommandHandler = addScriptProgressCommandHandler;
            _completeScriptInitHandler = completeScriptInitHandler;
            _logger = logger;
        }

        /// <summary>
        /// Lists the three message types this handler declares. HandleAsync has a case for each
        /// one, and any other event falls through to its default case. A new list is built each
        /// time the property is read.
        /// </summary>
        public IEnumerable<Type> Types => new List<Type>
        {
            typeof(HeaderPayloadMessage<InitCompletePayload>),
            typeof(HeaderPayloadMessage<ScriptExecutionStateChangedPayload>),
            typeof(HeaderPayloadMessage<ScriptProgressGeneratedPayload>)
        };

        public async Task<DispatchResult> HandleAsync(IDeviceEvent @event)
        {
            switch (@event)
            {
                case HeaderPayloadMessage<InitCompletePayload> initComplete:
                    return await HandleInitCompleteAsync(initComplete)
                        .ConfigureAwait(false);
                case HeaderPayloadMessage<ScriptExecutionStateChangedPayload> scriptExecutionChanged:
                    {
                        // The state is logged before dispatch because
                        // HandleScriptExecutionChangedAsync ignores unknown states without logging
                        // them. This log line is the only trace such a state leaves.
                        _logger.LogInformation(
                            "Received device event of type ScriptExecutionStateChangedPayload, state:{State}",
                            scriptExecutionChanged.Payload.ExecutionState);
                        return await HandleScriptExecutionChangedAsync(scriptExecutionChanged)
                            .ConfigureAwait(false);
                    }
                case HeaderPayloadMessage<ScriptProgressGeneratedPayload> progressComplete:
                    {
                        await HandleScriptProgressAsync(progressComplete)
                            .ConfigureAwait(false);

                        // HandleScriptProgressAsync returns no result, so the default result is
                        // returned here.
                        return DispatchResult.Default;
                    }
                default:
                    return DispatchResult.Default;
            }
        }

        /// <summary>
        /// Maps the state string to a cell transition. The switch compares the strings exactly, so
        /// "running" or "Running " reaches the default case and is ignored.
        /// </summary>
        private async Task<DispatchResult> HandleScriptExecutionChangedAsync(HeaderPayloadMessage<ScriptExecutionStateChangedPayload> scriptExecutionChanged)
        {
            switch (scriptExecutionChanged.Payload.ExecutionState)
            {
                case "Init":
                    {
                        // A script start expects a cell in StartingWithScript. It pauses the
                        // channel and sends ScriptStartedByChannel.
                        return await HandleCellEventAsync(scriptExecutionChanged, CellExecutionStateEnum.StartingWithScript, CellExecutionCommandEnum.ScriptStartedByChannel)
                            .ConfigureAwait(false);
                    }
                //In case the script is launched by the Labscript-Server directly leave out the state "ScriptInit"
                case "Running":
                    {
                        // The cell is looked up as already ScriptRunning, so "Running" only
                        // completes script init for a cell that has reached that state.
                        var cell = _cache.GetCell(scriptExecutionChanged.DeviceId,
                        scriptExecutionChanged.ChannelId, CellExecutionStateEnum.ScriptRunning);

                        if (cell == null)
                        {
                            _logger.LogError("{DeviceId}: Could not find cell set in state: CellExecutionStateEnum.ScriptRunning!", $"{scriptExecutionChanged.ChannelId}->{scriptExecutionChanged.DeviceId}");
                            return DispatchResult.Default;
                        }
                        // GetLaunchedScriptFromCell uses Single over the scripts in Started or
                        // PrepareForStart. If the cell has none or several, it throws, and the
                        // exception propagates out of HandleAsync.
                        var componsedScript = cell.GetLaunchedScriptFromCell();
                        // No channel pause happens on this path. Only the composer id of the
                        // launched script is added beyond the cell and the event ids.
                        var scriptInit = scriptExecutionChanged.ToCommand<CompleteScriptInit>(this);
                        scriptInit.IgnoreConcurrency = true;
                        scriptInit.AggregateId = cell.ExperimentCellId;
                        scriptInit.ComposerId = componsedScript.ComposerId;
                        scriptInit.ChannelId = scriptExecutionChanged.ChannelId;
                        scriptInit.DeviceId = scriptExecutionChanged.DeviceId;
                        await _completeScriptInitHandler.HandleAsync(scriptInit).ConfigureAwait(false);
                        return DispatchResult.Default;
                    }
                case "Finished":
                    {
                        // "Finished" only has an effect on a cell in ScriptRunning; for any other
                        // cell it is logged and dropped.
                        return await HandleCellEventAsync(scriptExecutionChanged, CellExecutionStateEnum.ScriptRunning, CellExecutionCommandEnum.Finish)
                            .ConfigureAwait(false);
                    }
                default:
                    return DispatchResult.Default;
            }
        }

        /// <summary>
        /// This is the shared path for the Init and Finished states. It finds the cell in
        /// sourceState, pauses the channel, and then sends the given command to the cell.
        /// </summary>
        private async Task<DispatchResult> HandleCellEventAsync(HeaderPayloadMessage<ScriptExecutionStateChangedPayload> scriptExecutionChanged, CellExecutionStateEnum sourceState, CellExecutionCommandEnum command)
        {
            var cell = _cache.GetCell(scriptExecutionChanged.DeviceId, scriptExecutionChanged.ChannelId, sourceState);
            if (cell == null)
            {
                _logger.LogError("{DeviceId}: No ScriptRunRequested-Experiment found!", $"{scriptExecutionChanged.DeviceId}->{scriptExecutionChanged.ChannelId}");
                return DispatchResult.Default;
            }
            _logger.LogInformation("{DeviceId}: Attempting pausing Channel, then execute command {Command}", $"{scriptExecutionChanged.DeviceId}->{scriptExecutionChanged.ChannelId}", command.ToString());
            var connection = _controllerCollection.GetConnection(scriptExecutionChanged.DeviceId);
            // When the device has no connection, the failure is only logged. The cell command
            // below is still sent, so the cell's state moves on even though the channel was not
            // paused.
            if (connection != null)
            {
                // The pause is awaited before the command is handed to the cell handler, so the
                // two steps run in that order.
                await connection.PauseChannelAsync(scriptExecutionChanged.ChannelId).ConfigureAwait(false);
            }
            else
            {
                _logger.LogError("Could not get Device with Id {DeviceId} from Controller-Collection", scriptExecutionChanged.DeviceId);
            }

            // Here the channel and device come from the event. SendAsync takes them from the cell
            // instead.
            var executeCellCommand = scriptExecutionChanged.ToCommand<ExecuteCellCommand>(this);
            executeCellCommand.IgnoreConcurrency = true;
            executeCellCommand.AggregateId = cell.ExperimentCellId;
            executeCellCommand.ChannelId = scriptExecutionChanged.ChannelId;
            executeCellCommand.DeviceId = scriptExecutionChanged.DeviceId;
            executeCellCommand.Command = command;
            await _executeCellCommandHandler
                .HandleAsync(executeCellCommand)
                .ConfigureAwait(false);
            return DispatchResult.Default;
        }

        private async Task HandleScriptProgressAsync(HeaderPayloadMessage<ScriptProgressGeneratedPayload> progressComplete)
        {
            // Progress is accepted only for a cell in ScriptRunning, the same state that the
            // "Finished" branch requires.
            var cell = _cache.GetCell(progressComplete.DeviceId,
                progressComplete.ChannelId, CellExecutionStateEnum.ScriptRunning);

            if (cell != null)
            {
                // NumberStyles.Any with the invariant culture allows group separators and
                // exponents. So "1,042.5" gives 1042.5, "42,5" gives 425, and "1e2" gives 100. The
                // result is not range-checked, so "150" is sent as 150.
                if (decimal.TryParse(progressComplete.Payload.Percent, NumberStyles.Any, CultureInfo.InvariantCulture, out var result))
                {
                    var command = progressComplete.ToCommand<AddScriptProgress>(this);
                    command.AggregateId = cell.ExperimentCellId;
                    command.ChannelId = progressComplete.ChannelId;
                    command.DeviceId = progressComplete.DeviceId;
                    command.Percentage = result;
                    command.IgnoreConcurrency = true;

                    await _addScriptProgressCommandHandler.HandleAsync(command)
                        .ConfigureAwait(false);
                }
                else
                {
                    // When the text cannot be parsed, the whole message is logged as a structured
                    // object and no progress command is sent.
                    _logger.LogWarning("Percentage in ScriptProgressGeneratedPayload is in invalid Format : {@ProgressComplete}", progressComplete);
                }
            }
            else
            {
                // Progress for a channel with no ScriptRunning cell is discarded, not queued.
                _logger.LogWarning("No Started Experiment Found. ScriptProgressGeneratedPayload is lost");
            }
        }

        /// <summary>
        /// Handles a reset that has finished on a channel board. Each incomplete cell on that
        /// channel gets ResetByChannel if it was waiting for a reset, and Abort otherwise.
        /// </summary>
        private async Task<DispatchResult> HandleInitCompleteAsync(HeaderPayloadMessage<InitCompletePayload> initComplete)
        {
            // Reset-complete messages are only acted on for channel boards; all others are
            // ignored.
            if (initComplete.ChannelType != ChannelType.ChannelBoard)
            {
                return DispatchResult.Default;
            }

            _logger.LogDebug("{DeviceId}-{ChannelId}-> Informing Aggregate that Channel is reset", initComplete.DeviceId, initComplete.ChannelId);

            // The list is built before any command is sent, so the loop walks a fixed set of
            // cells. Complete cells are skipped. If no incomplete cell is left, the loop does not
            // run and the method returns the default result.
            var cells = _cache.GetCell(initComplete.DeviceId, initComplete.ChannelId).Where(item => !item.IsComplete).ToList();

            foreach (var cell in cells)
            {
                if(cell != null)
                {
                    // For example, a cell in Stopping receives ResetByChannel, while a cell in
                    // ScriptRunning receives Abort because the reset came while its script was
                    // running.
                    switch (cell.State)
                    {
                        // StartingWithReset, Stopping and Aborting are the states that expect the
                        // channel to reset.
                        case CellExecutionStateEnum.StartingWithReset:
                        case CellExecutionStateEnum.Stopping:
                        case CellExecutionStateEnum.Aborting:
                            await SendAsync(cell, CellExecutionCommandEnum.ResetByChannel, initComplete).ConfigureAwait(false);
                            _logger.LogInformation("{DeviceId} : Reset finished.. ", $"{initComplete.DeviceId}-> {initComplete.ChannelId}");
                            // The continue moves on to the next cell, so the lines below the
                            // switch are skipped for every non-null cell.
                            continue;
                        default:
                            _logger.LogWarning("{DeviceId}-{ChannelId}-> Cell is in state {CellState}. A reset was not expected. Aborting", initComplete.DeviceId, initComplete.ChannelId, cell.State);
                            await SendAsync(cell, CellExecutionCommandEnum.Abort, initComplete).ConfigureAwait(false);
                            continue;
                    }
                }

                _logger.LogDebug("{DeviceId}-{ChannelId}-> : Could not find Cell with state StartingWithReset in ExperimentCache, currently this is default behavior when scripts are finished", initComplete.DeviceId, initComplete.ChannelId);
                return DispatchResult.Default;
            }

            return DispatchResult.Default;
        }

        /// <summary>
        /// Sends a cell command built from the source event. Unlike HandleCellEventAsync, it takes
        /// the channel and device from the cell rather than from the event, and it does not pause
        /// the channel.
        /// </summary>
        async Task SendAsync(Cell cell, CellExecutionCommandEnum cellExecutionCommandEnum, IDeviceEvent sourceEvent)
        {
            var executeCellCommand = sourceEvent.ToCommand<ExecuteCellCommand>(this);
            executeCellCommand.AggregateId = cell.ExperimentCellId;
            executeCellCommand.ChannelId = cell.ChannelId;
            executeCellCommand.DeviceId = cell.DeviceId;
            // The command passed in decides the transition. HandleInitCompleteAsync passes
            // ResetByChannel or Abort.
            executeCellCommand.Command = cellExecutionCommandEnum;
            executeCellCommand.IgnoreConcurrency = true;
            await _executeCellCommandHandler
                .HandleAsync(executeCellCommand)
                .ConfigureAwait(false);
        }
    }
}
