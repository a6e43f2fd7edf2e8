/*
 * Stands in for a controller connection without any hardware. It reports itself as always
 * connected, creates 500 channels in memory when started, and answers requests by changing
 * in-memory channel and temperature-controller state. After each change it pushes a new full
 * controller snapshot to the listener. StartAsync must run first, because it stores the listener
 * that the command handlers and channel events call. StartScriptCommand finds its channel by
 * channel id. Later script commands find it by matching the execution id of the channel's running
 * script.
 */
using SollaRix.Server.Domain.Controller.AdditionalControllerEvents;
using SollaRix.Server.Domain.Controller.Runtime;
using SollaRix.Server.Domain.Controller.Runtime.Connection;
using SollaRix.Server.Domain.Controller.Runtime.States.Controller;
using SollaRix.Server.Domain.Scripts.LuaScripts.Simulators;
using SollaRix.Server.Utils.Common.Guids;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.Utils.Server.StreamControl;
using NorraVio.Device.Messages.Controllers;
using NorraVio.Device.Messages.Controllers.Commands;
using NorraVio.Device.Messages.Other;
using NorraVio.Device.Messages.Scripts;
using NorraVio.Device.Messages.Scripts.Commands;
using Microsoft.Extensions.Logging;


namespace SollaRix.Server.PatTester.Controller.Connections.Simulated;

public class SimulatedControllerConnection : IControllerConnection, IAsyncDisposable
{
    private readonly Func<ControllerScriptDataStreamScheduler> _basicSchedulerFactory;
    private readonly Func<ILogger<ControllerStreamDataSubscription>> _loggerFactoryForSubscription;
    /// <summary>
    /// Set by StartAsync and called directly by the handlers below and by each channel's upstream
    /// callback.
    /// </summary>
    private Func<Result<ControllerEventArgs>, Task>? _listener;
    /// <summary>
    /// Exposes the live list. A subscription is added in StreamDataAsync and removed through the
    /// callback it is given.
    /// </summary>
    public List<ControllerStreamDataSubscription> Subscriptions => this._subscriptions;
    private readonly List<ControllerStreamDataSubscription> _subscriptions = new();

    /// <summary>
    /// Filled by StartAsync. Keyed by a Guid made from Guid.Empty and the channel's name.
    /// </summary>
    public Dictionary<Guid, SimulatedChannel> Channels { get; set; } = new();

    /// <summary>
    /// Filled only by manual assignment requests and emptied by manual unassignment.
    /// </summary>
    public Dictionary<Guid, TemperatureControllerDto> TemperatureControllers { get; set; } = new();

    public SimulatedControllerConnection(Func<ControllerScriptDataStreamScheduler> basicSchedulerFactory,
        Func<ILogger<ControllerStreamDataSubscription>> loggerFactoryForSubscription)
    {
        _basicSchedulerFactory = basicSchedulerFactory;
        _loggerFactoryForSubscription = loggerFactoryForSubscription;
    }

    public required ILogger Logger { get; init; }

    public required LuaSimulatorSharedScheduler Scheduler { get; init; }

    public bool IsConnected => true;

    /// <summary>
    /// Returns at once. The connected event, channel creation and initial snapshots happen later on
    /// a background task, so listeners receive them after this call completes.
    /// </summary>
    public Task StartAsync(ControllerSettings controllerSettings, string serverHostName,
        Func<Result<ControllerEventArgs>, Task> listener)
    {
        this._listener = listener;

        Task.Run(async () =>
        {
            // A new StartId is generated on every start.
            await this._listener(Result.Ok(new ControllerEventArgs(new ConnectedEvent()
            {
                StartId = Guid.NewGuid()
            }))).ConfigureAwait(false);

            // n runs from 1 to 500, giving 500 channels.
            for (int n = 1; n <= 500; n++)
            {
                // The indexer assignment overwrites an entry with the same key instead of
                // throwing.
                var guid = DeterministicGuid.Create(Guid.Empty, $"SimulatedChannel{n}");
                Channels[guid] = new SimulatedChannel()
                {
                    Scheduler = this.Scheduler,
                    Logger = this.Logger,
                    OnUpstreamEvent = (dto) =>
                    {
                        // The listener's task is not awaited here, so the simulator's callback
                        // returns without waiting for delivery.
                        _listener(new Result<ControllerEventArgs>() {Value = new ControllerEventArgs(dto)});
                    },
                    Channel = new ChannelDto()
                    {
                        Name = $"Simulated Channel {n:D2}", Id = guid,
                        Board = new BoardDto("ChannelBoard", "0", "0", "0"),
                        State = BoardConnectionStatesDto.Connected,
                        StateDescription = "Connected", Firmware = null,
                        Cell = n == 1
                            ? new CellDto(false, $"SC{n:D4}", 7, 5)
                            : new CellDto(true, $"SC{n:D4}", 7, 5)
                    }
                };
            }

            // Sent only after the loop finishes, so the first snapshot already lists all 500
            // channels.
            await this._listener(Result.Ok(new ControllerEventArgs(BuildCompleteControllerDto()))).ConfigureAwait(false);

            // An empty execution list reports that no scripts are running yet.
            var scriptExecutionsOverviewDto = new ScriptExecutionsOverviewDto()
            {
                ScriptExecutionIds = Array.Empty<ScriptExecutionId>()
            };
            await this._listener(Result.Ok(new ControllerEventArgs(scriptExecutionsOverviewDto)))
                .ConfigureAwait(false);
        });

        return Task.CompletedTask;
    }

    /// <summary>
    /// Returns fixed values whatever ip and host are given.
    /// </summary>
    public Task<Coupling> CoupleAsync(string ip, string serverHostName)
    {
        return Task.FromResult(new Coupling("simulated-key", "simulated-thumbprint"));
    }

    public Task<Result<bool>> DecoupleAsync()
    {
        return Task.FromResult(Result.Ok(true));
    }

    public Task<string> GetCertificateThumbprintAsync(string ip)
    {
        return Task.FromResult("simulated-thumbprint");
    }

    /// <summary>
    /// Handles four request types. Any other type falls through and still returns Ok(true).
    /// </summary>
    public Task<Result<bool>> AskControllerAsync(IControllerRequest message)
    {
        switch (message)
        {
            case StartScriptCommand startScript:
            {
                // The dictionary indexer throws KeyNotFoundException for an unknown ChannelId.
                this.Channels[startScript.ChannelId].StartScript(startScript);
                break;
            }
            case ManuallyAssignTemperatureControllerToChannel manualTemp:
            {
                // A new manual controller starts at 20.0 with no set point.
                var temperatureController = new TemperatureControllerDto()
                {
                    TemperatureControllerId = manualTemp.TemperatureControllerId,
                    TemperatureControllerName = manualTemp.TemperatureControllerName,
                    AssignmentMode = TemperatureControllerAssignmentModeDto.Manual,
                    Type = TemperatureControllerTypeDto.TempController1,
                    Temperature = 20.0,
                    SetPointTemperature = null
                };
                // The controller is stored before the channel lookup, so it stays registered even
                // when the lookup below throws.
                TemperatureControllers[manualTemp.TemperatureControllerId] = temperatureController;
                if (Channels.TryGetValue(manualTemp.ChannelId, out var simulatedChannel))
                {
                    // ChannelDto is replaced through a `with` copy, and the snapshot reads the new
                    // Channel value.
                    simulatedChannel.Channel = simulatedChannel.Channel with
                    {
                        TemperatureController = new TemperatureControllerInChannelStateDto()
                        {
                            TemperatureControllerId = manualTemp.TemperatureControllerId,
                            TemperatureControllerName = manualTemp.TemperatureControllerName,
                            IsFixed = false,
                        }
                    };
                }
                else
                {
                    throw new Exception("Channel not found");
                }

                // The full snapshot is pushed without awaiting the listener.
                _listener((Result.Ok(new ControllerEventArgs(BuildCompleteControllerDto()))));
                break;
            }
            case ManuallyUnassignTemperatureControllerToChannel manualTemp:
            {
                // When the channel is unknown or has no controller, nothing changes, but a
                // snapshot is still sent and Ok(true) is returned.
                if (Channels.TryGetValue(manualTemp.ChannelId, out var simulatedChannel) &&
                    simulatedChannel.Channel.TemperatureController != null)
                {
                    // A fixed controller produces a failed result, and no snapshot is sent.
                    if (simulatedChannel.Channel.TemperatureController.IsFixed)
                    {
                        return Task.FromResult(
                            Result.Fail<bool>("Fixed temperature controllers cannot be manually unassigned."));
                    }

                    var temperatureControllerId = simulatedChannel.Channel.TemperatureController.TemperatureControllerId;
                    // The id is read from the channel state, so the controller is removed from the
                    // dictionary before the channel's reference is cleared.
                    TemperatureControllers.Remove(temperatureControllerId);
                    simulatedChannel.Channel = simulatedChannel.Channel with
                    {
                        TemperatureController = null
                    };
                }

                _listener((Result.Ok(new ControllerEventArgs(BuildCompleteControllerDto()))));
                break;
            }
            case ManuallyAssignCellInformation manualAssignCellInformation:
            {
                // The tag is changed, and a snapshot sent, only when the channel exists and
                // already has a Cell. Otherwise the request does nothing.
                if (Channels.TryGetValue(manualAssignCellInformation.ChannelId, out var simulatedChannel) &&
                    simulatedChannel.Channel.Cell != null)
                {
                    // Unlike the temperature cases, this assigns Cell on the existing ChannelDto
                    // instead of replacing the whole Channel.
                    simulatedChannel.Channel.Cell =
                        simulatedChannel.Channel.Cell with {CellTag = manualAssignCellInformation.CellTag};
                    _listener((Result.Ok(new ControllerEventArgs(BuildCompleteControllerDto()))));
                }

                break;
            }
        }

        return Task.FromResult(Result.Ok(true));
    }

    /// <summary>
    /// The embedded computer values are fixed, except UpdatedOn, which is the current time on each
    /// build. Channels appear in dictionary enumeration order.
    /// </summary>
    private CompleteControllerDto BuildCompleteControllerDto()
    {
        return new CompleteControllerDto()
        {
            EmbeddedComputer = new EmbeddedComputerDto()
            {
                Hostname = "SimulatedController",
                IPs = new[] {"simulated"},
                MidevioSoftwareVersion = null,
                Utilization = new UtilizationDto()
                {
                    CpuTemperature = 0.25,
                    CpuUtilisation = 0.25,
                    HddUtilisation = 0.25,
                    RamUtilisation = 0.25,
                    UpdatedOn = DateTimeOffset.Now
                }
            },
            Channels = this.Channels.Select(i => i.Value.Channel).ToArray(),
            TemperatureControllers = this.TemperatureControllers.Values.ToArray(),
            TesterType = TesterType.Simulator
        };
    }

    /// <summary>
    /// Script commands find their channel by execution id. When no runner matches, FirstOrDefault
    /// yields a null channel, and the command is ignored.
    /// </summary>
    public Task<Result<bool>> TellControllerAsync(IControllerRequest message)
    {
        switch (message)
        {
            case StopScriptCommand stop:
            {
                // The runner receives the state as a plain string.
                GetChannelByScriptExecutionId(stop.ScriptExecutionId.Id).Item2?
                    .ScriptRunner?.SetScriptExecutionState("Stopped");
                break;
            }
            case AbortScriptCommand abort:
            {
                GetChannelByScriptExecutionId(abort.ScriptExecutionId.Id).Item2?
                    .ScriptRunner?.SetScriptExecutionState("Aborted");
                break;
            }
            case UpdateScriptCommand update:
            {
                GetChannelByScriptExecutionId(update.ScriptExecutionId.Id).Item2?
                    .ScriptRunner?.LiveUpdateScript(update.Script);
                break;
            }
            case ExecuteLuaDuringScriptExecutionCommand executeLua:
            {
                GetChannelByScriptExecutionId(executeLua.ScriptExecutionId.Id).Item2?
                    .ScriptRunner?.ExecuteLuaDuringScriptExecution(executeLua.Script);

                break;
            }
            // Only a controller already registered by manual assignment is updated. An unknown id
            // is ignored and produces no event.
            case UpdateTemperatureControllerStateForChannelTemperature updateTemperature:
            {
                if (TemperatureControllers.TryGetValue(updateTemperature.TemperatureControllerId, out var temp))
                {
                    // Both the current and set-point temperatures are stored, but the event below
                    // carries only the current temperature.
                    TemperatureControllers[updateTemperature.TemperatureControllerId] = temp with
                    {
                        Temperature = updateTemperature.CurrentTemperature,
                        SetPointTemperature = updateTemperature.SetPointTemperature
                    };
                    _listener(Result.Ok(new ControllerEventArgs(new TemperatureControllerChangedDto()
                    {
                        TemperatureControllerId = updateTemperature.TemperatureControllerId,
                        Temperature = updateTemperature.CurrentTemperature
                    })));
                }

                break;
            }
            // Unknown commands are logged by type name and still reported as Ok(true).
            default:
            {
                this.Logger.LogWarning(
                    "Unhandled Command in the SimulatedControllerConnection.TellControllerAsync: {Message}",
                    message.GetType().FullName);

                break;
            }
        }

        return Task.FromResult(Result.Ok(true));
    }

    /// <summary>
    /// Returns the first channel, in enumeration order, whose runner's execution id matches.
    /// Channels without a runner are skipped. With no match, FirstOrDefault gives the default pair,
    /// so the result is (Guid.Empty, null).
    /// </summary>
    private (Guid, SimulatedChannel) GetChannelByScriptExecutionId(Guid scriptExecutionId)
    {
        var keyValuePair =
            this.Channels.FirstOrDefault(i => i.Value.ScriptRunner?.Configuration.ScriptExecutionId.Id == scriptExecutionId);
        return (keyValuePair.Key, keyValuePair.Value);
    }

    /// <summary>
    /// Only MarkScriptDataAsTransferredToServer is acted on. Any other request is logged and still
    /// succeeds.
    /// </summary>
    public Task<Result<bool>> TellScriptAsync(IControllerRequest message)
    {
        switch (message)
        {
            case MarkScriptDataAsTransferredToServer markScriptDataAsTransferredToServer:
            {
                // Forwards the execution id, file name and line number as received.
                this.GetChannelByScriptExecutionId(markScriptDataAsTransferredToServer.ScriptExecutionId.Id)
                    .Item2?.ScriptRunner?.MarkAsTransferred(markScriptDataAsTransferredToServer.ScriptExecutionId.Id,
                        markScriptDataAsTransferredToServer.FileName,
                        markScriptDataAsTransferredToServer.UntilLineNumber);
                break;
            }
            default:
            {
                this.Logger.LogWarning(
                    "Unhandled Command in the SimulatedControllerConnection.TellScriptAsync: {Message}",
                    message.GetType().FullName);

                break;
            }
        }
        return Task.FromResult(Result.Ok(true));
    }

    /// <summary>
    /// Accepted and always answered with Ok(true), without any effect.
    /// </summary>
    public Task<Result<bool>> AskScriptAsync(IControllerRequest message)
    {
        return Task.FromResult(Result.Ok(true));
    }

    public Task<Result<bool>> TellMaintenanceAsync(IControllerRequest message)
    {
        return Task.FromResult(Result.Ok(true));
    }

    /// <summary>
    /// Each subscription gets its own logger and a newly made scheduler. It is added to the list
    /// before StartAsync, so it is already tracked when data starts to flow.
    /// </summary>
    public async Task<IControlledStream> StreamDataAsync(StartStreamData request,
        IStreamDataResultItemSubscriptionTarget target)
    {
        var subscription = new ControllerStreamDataSubscription(this._loggerFactoryForSubscription(), target,
            this._basicSchedulerFactory(), request,
            s =>
            {
                // The callback removes only a subscription that is still listed, so repeated calls
                // are harmless.
                if (this._subscriptions.Contains(s))
                {
                    this._subscriptions.Remove(s);
                }

                return Task.CompletedTask;
            })
        {
            Connection = this
        };
        this._subscriptions.Add(subscription);
        await subscription.StartAsync().ConfigureAwait(false);
        return subscription;
    }

    /// <summary>
    /// The unbounded channel never makes the runner wait on a slow reader.
    /// </summary>
    public Task<System.Threading.Channels.ChannelReader<StreamDataResultItem>> StartStreamAsync(
        StartStreamData message, CancellationToken token)
    {
        var channel = System.Threading.Channels.Channel
            .CreateUnbounded<StreamDataResultItem>();

        // Unlike GetChannelByScriptExecutionId, this compares the ScriptExecutionId values
        // themselves rather than their Id.
        var simulatedChannel = this.Channels.FirstOrDefault(i => i.Value.ScriptRunner?.Configuration.ScriptExecutionId == message.ScriptExecutionId);
                
        // When no runner matches, Value is null, nothing is started, and the returned reader gets
        // no items from this method.
        simulatedChannel.Value.ScriptRunner?.StartSteamData(message, channel.Writer, token);

        return Task.FromResult(channel.Reader);
    }

    /// <summary>
    /// Releases nothing and leaves channels, runners and subscriptions as they are.
    /// </summary>
    public ValueTask DisposeAsync()
    {
        return ValueTask.CompletedTask;
    }
}
