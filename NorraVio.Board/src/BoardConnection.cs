/*
 * Manages one board connection with an active state machine. It checks and installs firmware,
 * opens the hardware link, waits for the board to report that initialization is done, and then
 * watches a heartbeat until the connection is closed or fails. Each state's work runs in
 * SwitchedState after the state is entered, and that work fires the next command. Decoded hardware
 * traffic, state changes and flashing progress all go into one bounded channel that a single
 * consumer reads through Messages. StartAsync must run before StopAsync, BoardResetAsync or any
 * other call that fires a command.
 */
using System.Collections.Immutable;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Channels;
using System.Threading.Tasks;
using Appccelerate.StateMachine;
using Appccelerate.StateMachine.AsyncMachine;
using Appccelerate.StateMachine.AsyncMachine.Events;
using NorraVio.Board.Commands;
using NorraVio.Board.Decoders;
using NorraVio.Board.Enums;
using NorraVio.Board.FirmwareDetect;
using NorraVio.Board.FirmwareUpdate;
using NorraVio.Board.Messages;
using NorraVio.Board.Settings;
using NorraVio.Core;
using NorraVio.Core.Extensions;
using NorraVio.Core.Reasons;
using NorraVio.Core.Serialization;
using NorraVio.Core.Settings;
using NorraVio.Hardware.Commands;
using NorraVio.Hardware.Extensions;
using NorraVio.Hardware.HardwareCommunications;
using NorraVio.Hardware.Messages;
using Microsoft.Extensions.Logging;

namespace NorraVio.Board;

/// <summary>
/// Acts as the state machine's own extension, so the logging overrides and SwitchedState run inside
/// every transition. The extension is registered in the constructor.
/// </summary>
public class BoardConnection : AsyncExtensionBase<BoardConnectionStates, BoardConnectionCommand>, IBoardConnection, IAsyncDisposable
{
    /// <summary>
    /// Upper bound on InstallAsync attempts in one CheckFirmware pass. A run that stops at the
    /// first attempt whose version matches uses fewer.
    /// </summary>
    private const int MaxRetryFirmwareInstallation = 5;

    /// <summary>
    /// Holds the subscriptions to the hardware message streams made in PerformOpenConnectionAsync.
    /// PerformDisconnectAsync and DisposeAsync dispose them.
    /// </summary>
    private readonly CompositeDisposable _connectionsDisposables = new();
    private readonly CompositeDisposable _boardCompositeDisposable = new();
    private readonly IBoardMessageDecoder _boardMessageDecoder;

    private readonly IFirmwareDetectFactory _firmwareDetectorFactory;

    private readonly IFirmwareUpdaterFactory _firmwareFactory;
    private readonly IHardwareCommunicationFactory _hardwareCommunicationFactory;

    /// <summary>
    /// Capacity 1000 with FullMode Wait. SendAsync waits for room when the channel is full, while
    /// Send's TryWrite returns false and the message is lost. SingleWriter is false because the
    /// state machine, the hardware subscriptions and the heartbeat task all write to it.
    /// </summary>
    private readonly Channel<IBoardMessage> _messages =
        Channel.CreateBounded<IBoardMessage>(new BoundedChannelOptions(1000)
        {
            FullMode = BoundedChannelFullMode.Wait,
            SingleReader = true,
            SingleWriter = false
        });

    private readonly ILogger<BoardConnection> _logger;
    private readonly AsyncActiveStateMachine<BoardConnectionStates, BoardConnectionCommand> _stateMachine;
    private IHardwareCommunication? _hardwareCommunication;
    private Task? _heartbeatTask;
    /// <summary>
    /// Acts as a 0/1 flag. Each byte array message from the hardware sets it to 1, and the
    /// heartbeat loop clears it after each interval in which it was set.
    /// </summary>
    private int _messageReceived;
    /// <summary>
    /// Replaced with a new source each time Connected is entered. Once CancelHeartbeatAsync runs,
    /// it stays cancelled until then, and PerformFirmwareInstallationAsync reads that flag.
    /// </summary>
    private CancellationTokenSource _heartbeatTokenSource = new();

    public BoardConnection(BoardConnectionInput input, ILogger<BoardConnection> logger,
        IHardwareCommunicationFactory hardwareCommunicationFactory, IFirmwareDetectFactory firmwareDetectorFactory,
        IBoardMessageDecoder boardMessageDecoder, IFirmwareUpdaterFactory firmwareFactory)
    {
        Input = input;
        // Every log entry from this connection carries the channel name as its scope and a
        // file-name form of that name.
        _logger = new ScopedLogger<BoardConnection>(logger, new Dictionary<string, object>
        {
            { "Scope", input.ChannelTag.GenerateChannelName() },
            { "LogFileName", input.ChannelTag.GenerateChannelName().ToSimpleFileName() }
        });
        _logger.LogInformation("Creating board connection to {ChannelTag}", Input.ChannelTag);
        _firmwareDetectorFactory = firmwareDetectorFactory;
        _hardwareCommunicationFactory = hardwareCommunicationFactory;
        _firmwareFactory = firmwareFactory;
        _boardMessageDecoder = boardMessageDecoder;
        // Starts with no hardware type and an empty firmware version. SetBoardTypeAsync and
        // InstallAsync change these later.
        State = new UsbConnectionState(input.ChannelTag, string.Empty, BoardTypeEnum.NoHardware);

        // The machine is built but not started here. Commands have no effect until StartAsync
        // calls Start.
        _stateMachine = StateMachineDefinition().Build().CreateActiveStateMachine();
        _stateMachine.AddExtension(this);
        _stateMachine.TransitionDeclined += OnStateMachineOnTransitionDeclined;
        _stateMachine.TransitionExceptionThrown += OnStateMachineOnTransitionExceptionThrown;
    }

    public UsbConnectionState State { get; }

    public ChannelReader<IBoardMessage> Messages => _messages.Reader;

    public BoardConnectionInput Input { get; }

    public async ValueTask DisposeAsync()
    {
        // StopAsync throws InvalidOperationException when the machine is not running, so disposing
        // a connection that was never started, or is already stopped, throws here before anything
        // is released.
        await StopAsync().ConfigureAwait(false);
        if (_hardwareCommunication is not null)
        {
            // This runs after Close has been fired. Disposing the communication object here does
            // not set the field back to null.
            await _hardwareCommunication.DisposeAsync().ConfigureAwait(false);
        }

        if (_stateMachine.IsRunning)
        {
            await _stateMachine.Stop().ConfigureAwait(false);
        }

        // The writer is completed once the machine has stopped. From here on, Send drops its messages
        // and the reader sees the end of the stream once it has drained what is left.
        _messages.Writer.Complete();

        _stateMachine.TransitionDeclined -= OnStateMachineOnTransitionDeclined;
        _stateMachine.TransitionExceptionThrown -= OnStateMachineOnTransitionExceptionThrown;
        _connectionsDisposables.Dispose();
        _boardCompositeDisposable.Dispose();
    }

    /// <summary>
    /// Updates State.Current before the message is written, so State already shows the new state
    /// when a reader sees the BoardStateChanged. WriteAsync waits while the channel is full, which
    /// holds up the transition until the reader makes room.
    /// </summary>
    private async Task SendStateAsync(BoardConnectionStates state, string? stateDescription)
    {
        State.Current = state;
        await SendAsync(new BoardStateChanged
        {
            ChannelTag = Input.ChannelTag,
            State = state,
            StateDescription = stateDescription ?? string.Empty,
            BoardType = State.BoardType
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Runs for each decoded hardware message. Only InitCompletedMessage fires NextOnResetted,
    /// which moves Initializing to Connected or re-enters Connected. The returned task is
    /// discarded, so nothing here awaits or logs a failure.
    /// </summary>
    private void CheckInitialized(IBoardMessage obj)
    {
        if (obj is InitCompletedMessage)
        {
            _stateMachine.Fire(BoardConnectionCommand.NextOnResetted, (Reason)"received init completed message");
        }
    }

    private StateMachineDefinitionBuilder<BoardConnectionStates, BoardConnectionCommand>
        StateMachineDefinition()
    {
        // Commands not listed for a state are declined and reach
        // OnStateMachineOnTransitionDeclined. Examples are Error in Disconnected and Close in
        // Connecting.
        StateMachineDefinitionBuilder<BoardConnectionStates, BoardConnectionCommand> builder = new();
        builder
            .WithInitialState(BoardConnectionStates.UninitializedHardware);
        // The normal path is UninitializedHardware → CheckFirmware → Connecting → Initializing →
        // Connected, with Reset sending Connected back to Initializing.
        builder.In(BoardConnectionStates.UninitializedHardware)
            .On(BoardConnectionCommand.UninitializedHardwareFound).Goto(BoardConnectionStates.CheckFirmware);
        builder.In(BoardConnectionStates.CheckFirmware)
            .On(BoardConnectionCommand.FirmwareChecked).Goto(BoardConnectionStates.Connecting)
            .On(BoardConnectionCommand.Close).Goto(BoardConnectionStates.Disconnecting)
            .On(BoardConnectionCommand.Error).Goto(BoardConnectionStates.Error)
            .On(BoardConnectionCommand.NotFound).Goto(BoardConnectionStates.NotFound);
        builder.In(BoardConnectionStates.Connecting)
            .On(BoardConnectionCommand.Connected).Goto(BoardConnectionStates.Initializing)
            .On(BoardConnectionCommand.Error).Goto(BoardConnectionStates.Error);
        // Reset here is a self-transition, so entering Initializing again runs
        // PerformInitializationAsync and resets the hardware again.
        builder.In(BoardConnectionStates.Initializing)
            .On(BoardConnectionCommand.NextOnResetted).Goto(BoardConnectionStates.Connected)
            .On(BoardConnectionCommand.Reset).Goto(BoardConnectionStates.Initializing)
            .On(BoardConnectionCommand.Error).Goto(BoardConnectionStates.Error);
        // NextOnResetted is a self-transition here, so a repeated init-completed message re-enters
        // Connected and restarts the heartbeat task.
        builder.In(BoardConnectionStates.Connected)
            .On(BoardConnectionCommand.Close).Goto(BoardConnectionStates.Disconnecting)
            .On(BoardConnectionCommand.Reset).Goto(BoardConnectionStates.Initializing)
            .On(BoardConnectionCommand.NextOnResetted).Goto(BoardConnectionStates.Connected)
            .On(BoardConnectionCommand.Error).Goto(BoardConnectionStates.Error);
        builder.In(BoardConnectionStates.Disconnecting)
            .On(BoardConnectionCommand.DisconnectionSucceeded).Goto(BoardConnectionStates.Disconnected)
            .On(BoardConnectionCommand.Error).Goto(BoardConnectionStates.Error);
        builder.In(BoardConnectionStates.Disconnected)
            .On(BoardConnectionCommand.Reset).Goto(BoardConnectionStates.Initializing);
        // Close from Error goes straight to Disconnected without passing Disconnecting, so
        // PerformDisconnectAsync does not run on this path.
        builder.In(BoardConnectionStates.Error)
            .On(BoardConnectionCommand.Reset).Goto(BoardConnectionStates.Initializing)
            .On(BoardConnectionCommand.Close).Goto(BoardConnectionStates.Disconnected);
        // From NotFound, Reset goes back to CheckFirmware and repeats the firmware check, not the
        // hardware reset.
        builder.In(BoardConnectionStates.NotFound)
            .On(BoardConnectionCommand.Reset).Goto(BoardConnectionStates.CheckFirmware);

        return builder;
    }

    private void OnStateMachineOnTransitionExceptionThrown(object? e,
        TransitionExceptionEventArgs<BoardConnectionStates, BoardConnectionCommand> args)
    {
        // Any exception thrown in a transition becomes an Error command. If the current state has
        // no Error transition, such as Error or Disconnected, that command is declined and only
        // logged.
        _logger.LogError(args.Exception, "Exception in changing State. State: {State}, Command: {Command}. Firing Error", args.StateId, args.EventId);
        // Uses the fire-and-forget Fire because this event handler returns void and cannot await.
        Fire(BoardConnectionCommand.Error, (Reason)"State machine error");
    }

    private void OnStateMachineOnTransitionDeclined(object? e,
        TransitionEventArgs<BoardConnectionStates, BoardConnectionCommand> args)
    {
        _logger.LogWarning("Invalid Transaction in StateMachine. State: {State}, Command: {Command}", args.StateId, args.EventId);
    }

    /// <summary>
    /// Hands the task to DoNotWait with a failure message instead of awaiting it. FireAsync is the
    /// awaited form used from async code.
    /// </summary>
    private void Fire(BoardConnectionCommand command, Reason reason)
    {
        _logger.LogTrace(
            "Firing Command {Command}. Reason: {Reason}",
            command, reason.Serialize());
        _stateMachine.Fire(command, reason).DoNotWait(_logger,
            "Firing command failed");
    }

    private async Task FireAsync(BoardConnectionCommand command, Reason reason)
    {
        _logger.LogTrace(
            "Firing Command {Command}. Reason: {Reason}",
            command, reason.Serialize());
        await _stateMachine.Fire(command, reason).ConfigureAwait(false);
    }

    /// <summary>
    /// This override and the ones below only add logging and then call the base implementation,
    /// except EnteringState, which also publishes the state.
    /// </summary>
    public override Task ExecutingTransition(
        IStateMachineInformation<BoardConnectionStates, BoardConnectionCommand> stateMachine,
        ITransitionDefinition<BoardConnectionStates, BoardConnectionCommand> transitionDefinition,
        ITransitionContext<BoardConnectionStates, BoardConnectionCommand> transitionContext)
    {
        _logger.LogDebug("State Changing from {State} to {NewState} using Command {Command}",
            transitionDefinition.Source.Id,
            transitionDefinition.Target.Id,
            transitionContext.EventId.Value);
        return base.ExecutingTransition(stateMachine, transitionDefinition, transitionContext);
    }

    public override async Task ExecutedTransition(
        IStateMachineInformation<BoardConnectionStates, BoardConnectionCommand> stateMachine,
        ITransitionDefinition<BoardConnectionStates, BoardConnectionCommand> transitionDefinition,
        ITransitionContext<BoardConnectionStates, BoardConnectionCommand> transitionContext)
    {
        _logger.LogDebug("State Changed from {State} to {NewState} using Command {Command}",
            transitionDefinition.Source.Id,
            transitionDefinition.Target.Id,
            transitionContext.EventId.Value);
        await base.ExecutedTransition(stateMachine, transitionDefinition, transitionContext).ConfigureAwait(false);
    }

    public override Task FiringEvent(IStateMachineInformation<BoardConnectionStates, BoardConnectionCommand> stateMachine,
        ref BoardConnectionCommand eventId, ref object? eventArgument)
    {
        _logger.LogDebug("Firing Event. Event : {Event}", eventId);
        return base.FiringEvent(stateMachine, ref eventId, ref eventArgument);
    }

    public override Task SkippedTransition(
        IStateMachineInformation<BoardConnectionStates, BoardConnectionCommand> stateMachineInformation,
        ITransitionDefinition<BoardConnectionStates, BoardConnectionCommand> transitionDefinition,
        ITransitionContext<BoardConnectionStates, BoardConnectionCommand> context)
    {
        _logger.LogWarning("Skipped Transition. Source State {SourceState}, Destination State {DestinationState}, Transition {Transition} ",
            transitionDefinition.Source.Id,
            transitionDefinition.Target.Id,
            context.EventId.IsMissing ? "missing" : context.EventId.Value);
        return base.SkippedTransition(stateMachineInformation, transitionDefinition, context);
    }

    public override Task HandlingGuardException(
        IStateMachineInformation<BoardConnectionStates, BoardConnectionCommand> stateMachine,
        ITransitionDefinition<BoardConnectionStates, BoardConnectionCommand> transitionDefinition,
        ITransitionContext<BoardConnectionStates, BoardConnectionCommand> transitionContext,
        ref Exception exception)
    {
        _logger.LogError(exception, "Error in guarded Action. Source State {SourceState}, Destination State {DestinationState}, Transition {Transition} ",
            transitionDefinition.Source.Id,
            transitionDefinition.Target.Id,
            transitionContext.EventId.IsMissing ? "missing" : transitionContext.EventId.Value);
        return base.HandlingGuardException(stateMachine, transitionDefinition, transitionContext, ref exception);
    }

    public override Task HandlingEntryActionException(
        IStateMachineInformation<BoardConnectionStates, BoardConnectionCommand> stateMachine,
        IStateDefinition<BoardConnectionStates, BoardConnectionCommand> stateDefinition,
        ITransitionContext<BoardConnectionStates, BoardConnectionCommand> context, ref Exception exception)
    {
        _logger.LogError(exception, "Error in entry Action. State {State} using Transition {Transition} ",
            stateDefinition.Id,
            context.EventId.IsMissing ? "missing" : context.EventId.Value);

        return base.HandlingEntryActionException(stateMachine, stateDefinition, context, ref exception);
    }

    public override Task HandlingExitActionException(
        IStateMachineInformation<BoardConnectionStates, BoardConnectionCommand> stateMachine,
        IStateDefinition<BoardConnectionStates, BoardConnectionCommand> stateDefinition,
        ITransitionContext<BoardConnectionStates, BoardConnectionCommand> context, ref Exception exception)
    {
        _logger.LogError(exception, "Error in exit Action. State {State} using Transition {Transition} ",
            stateDefinition.Id,
            context.EventId.IsMissing ? "missing" : context.EventId.Value);
        return base.HandlingExitActionException(stateMachine, stateDefinition, context, ref exception);
    }

    public override async Task EnteringState(
        IStateMachineInformation<BoardConnectionStates, BoardConnectionCommand> stateMachine,
        IStateDefinition<BoardConnectionStates, BoardConnectionCommand> state,
        ITransitionContext<BoardConnectionStates, BoardConnectionCommand> context)
    {
        _logger.LogDebug("Entering State {State} using Transition {Transition} ",
            state.Id,
            context.EventId.IsMissing ? "missing" : context.EventId.Value);
        // Publishes the event argument as the description only when it is a string. Any other
        // argument gives an empty description.
        await SendStateAsync(state.Id, context.EventArgument as string).ConfigureAwait(false);
        await base.EnteringState(stateMachine, state, context).ConfigureAwait(false);
    }

    #region public commands

    public async Task StartAsync()
    {
        if (_stateMachine.IsRunning)
        {
            // One call per run: a second StartAsync before the machine stops throws instead of
            // restarting the sequence.
            throw new InvalidOperationException("Already running");
        }

        State.IsStarted = true;
        await _stateMachine.Start().ConfigureAwait(false);
        // UninitializedHardwareFound leads to CheckFirmware, whose SwitchedState action starts the
        // firmware check.
        await FireAsync(BoardConnectionCommand.UninitializedHardwareFound, (Reason)"on start").ConfigureAwait(false);
    }

    public async Task StopAsync()
    {
        if (!_stateMachine.IsRunning)
        {
            throw new InvalidOperationException("Not Started");
        }

        // Cancelling and awaiting the heartbeat first means its loop, which can fire Reset, has
        // finished before Close is fired. Close is accepted only in CheckFirmware, Connected and
        // Error.
        await CancelHeartbeatAsync().ConfigureAwait(false);
        await FireAsync(BoardConnectionCommand.Close, (Reason)"on stop").ConfigureAwait(false);
    }

    public Task ExecuteCommandSequenceAsync(SerialCommandSequence commandSequence)
    {
        // Without a communication object, nothing is written and the returned task is already
        // complete. The caller cannot tell this from a sequence that ran.
        if (_hardwareCommunication is null)
        {
            _logger.LogError("Hardware Communication is null");
            return Task.CompletedTask;
        }

        // The joined command text is cut to at most 200 characters, so long sequences appear only
        // in part in the trace log.
        _logger.LogTrace("Executing lua code: {Lua}",
            commandSequence.Items.Select(i => i.Command).JoinByComma().SubstringToMax(200));
        _hardwareCommunication.WriteCommand(commandSequence);

        // The returned task finishes only when the sequence's TaskCompletionSource is completed
        // elsewhere. WriteCommand itself does not complete it here.
        return commandSequence.TaskCompletionSource.Task;
    }

    public void ExecuteCommandSequence(SerialCommandSequence commandSequence)
    {
        _ = ExecuteCommandSequenceAsync(commandSequence);
    }

    public Task SetBoardTypeAsync(BoardTypeEnum boardType)
    {
        State.BoardType = boardType;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Reset is fired from Initializing, Error, NotFound or Connected. Every other state throws,
    /// including Disconnected, although the state machine would accept Reset there.
    /// </summary>
    public async Task BoardResetAsync(string reason)
    {
        //when in error or already rebooting hardware or initializing it doesn't matter
        if (State.Current is BoardConnectionStates.Initializing or BoardConnectionStates.Error or BoardConnectionStates.NotFound)
        {
            await FireAsync(BoardConnectionCommand.Reset, (Reason)reason).ConfigureAwait(false);
            return;
        }

        if (State.Current != BoardConnectionStates.Connected)
        {
            throw new Exception($"Cannot Reset Hardware when not processing");
        }

        await FireAsync(BoardConnectionCommand.Reset, (Reason)reason).ConfigureAwait(false);
    }

    /// <summary>
    /// Resets the hardware without firing any command, so the state machine stays where it is. The
    /// ResettedCustomBoardMessage is sent even when there is no communication object.
    /// </summary>
    public async Task TechnicalResetAsync(string reason)
    {
        if (_hardwareCommunication is not null)
        {
            await _hardwareCommunication.ResetAsync().ConfigureAwait(false);
        }
        await SendAsync(new ResettedCustomBoardMessage { ChannelTag = Input.ChannelTag, Reason = reason }).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns true when the firmware should be installed. A missing available version counts as
    /// "no difference", so installation is skipped. Exceptions from DetectAvailableVersionAsync are
    /// not caught here and reach SwitchedState.
    /// </summary>
    private async Task<bool> IsInstalledFirmwareDifferentAsync()
    {
        _logger.LogInformation("Checking firmware for board");
        
        IFirmwareDetector firmwareDetector = _firmwareDetectorFactory.Create(new FirmwareDetectInput(Input.ChannelTag));
        try
        {
            int? availableFirmwareVersion = await firmwareDetector.DetectAvailableVersionAsync().ConfigureAwait(false);
            if (availableFirmwareVersion is null)
            {
                return false;
            }

            int? installedFirmwareVersion = null;
            try
            {
                // Waits up to 30 seconds. A failure leaves the installed version null, which
                // differs from any available version and so forces an install.
                installedFirmwareVersion = await firmwareDetector.DetectInstalledVersionAsync(TimeSpan.FromSeconds(30)).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.LogWarning(e, "Could not detect firmware. Will install new firmware");
            }

            _logger.LogInformation(
                "Available firmware version '{AvailableFirmwareVersion}' and installed version '{InstalledFirmwareVersion}' detected",
                availableFirmwareVersion, installedFirmwareVersion);
            return availableFirmwareVersion != installedFirmwareVersion;
        }
        finally
        {
            _logger.LogTrace("Cleaning up detection");
            // The detector is created per call and disposed on every path, including early returns
            // and exceptions.
            await firmwareDetector.DisposeAsync().ConfigureAwait(false);
        }
    }

    private async Task PerformFirmwareInstallationAsync()
    {
        List<FirmwareUpdaterResult> allFirmwareInstallationResults = [];
        FirmwareUpdaterResult? firmwareInstallationResult = null;
        // The first comparison decides whether to install at all. If the heartbeat token is
        // already cancelled at this point, the pass ends in Error without installing.
        bool firmwareReinstall = await IsInstalledFirmwareDifferentAsync().ConfigureAwait(false);
        if (_heartbeatTokenSource.IsCancellationRequested)
        {
            _logger.LogError("No heartbeat during firmware update. Cancelling firmware installation");
            await FireAsync(BoardConnectionCommand.Error, (Reason)"Firmware installation failed due to no heartbeat")
                .ConfigureAwait(false);
            return;
        }

        if (firmwareReinstall)

        {
            // Stops after the first attempt that succeeds and whose version then matches. An
            // attempt that succeeds but leaves a different version is retried, up to five attempts
            // in total.
            for (int retry = 0; retry < MaxRetryFirmwareInstallation; retry++)
            {
                firmwareInstallationResult = await InstallAsync(retry).ConfigureAwait(false);
                allFirmwareInstallationResults.Add(firmwareInstallationResult.Value);

                // Only a successful attempt triggers a version check. Failed or NotFound attempts
                // go straight to the next retry.
                if (firmwareInstallationResult == FirmwareUpdaterResult.Success)
                {
                    firmwareReinstall = await IsInstalledFirmwareDifferentAsync().ConfigureAwait(false);
                    if (!firmwareReinstall)
                    {
                        break;
                    }

                    _logger.LogError("Firmware version after successful installation is still different");
                }
            }
            
            // The decision uses the last attempt only. For example, Failed, Failed, Success with a
            // matching version fires FirmwareChecked, even though earlier attempts failed.
            if (firmwareInstallationResult == FirmwareUpdaterResult.Success)
            {
                // Checks the version once more after the loop. A Success on the last attempt with
                // a still-different version ends in Error here.
                if (await IsInstalledFirmwareDifferentAsync().ConfigureAwait(false))
                {
                    await FireAsync(BoardConnectionCommand.Error, (Reason)"Firmware version does not match")
                        .ConfigureAwait(false);
                }
                else
                {
                    await FireAsync(BoardConnectionCommand.FirmwareChecked, (Reason)"Firmware version is the same").ConfigureAwait(false);
                }
            }
            else if (allFirmwareInstallationResults.All(i => i == FirmwareUpdaterResult.NotFound))
            {
                // The reason is empty, so the NotFound state carries no description text.
                await FireAsync(BoardConnectionCommand.NotFound, (Reason)"")
                    .ConfigureAwait(false);
            }
            else
            {
                await FireAsync(BoardConnectionCommand.Error, (Reason)"Firmware installation failed")
                    .ConfigureAwait(false);
            }
        }
        else
        {
            _logger.LogInformation("Firmware is up to data");
            await FireAsync(BoardConnectionCommand.FirmwareChecked, (Reason)"firmware version was up to date").ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Each attempt gets its own updater. Its progress subscription and the updater itself are
    /// gathered in one CompositeDisposable, which is released in finally when the attempt ends.
    /// </summary>
    private async Task<FirmwareUpdaterResult> InstallAsync(int retry)
    {
        CompositeDisposable disposable = [];
        try
        {
            _logger.LogInformation("Updating firmware on board");
            IFirmwareUpdater firmwareUpdater =
                _firmwareFactory.Create(new FirmwareUpdaterInput(Input.ChannelTag));
            firmwareUpdater.DisposeWith(disposable);
            // Clears the stored firmware version before flashing. Nothing in this method sets it
            // again.
            State.FirmwareVersion = string.Empty;
            firmwareUpdater
                .UpdateStatus
                .Subscribe(item =>
                    {
                        if (item.HasError)
                        {
                            // Progress uses the non-waiting Send, so when the channel is full a
                            // progress update is dropped rather than holding up flashing.
                            Send(new StateDescriptionChangedMessage("Flashing - Failed")
                            {
                                ChannelTag = Input.ChannelTag
                            });
                        }
                        else
                        {
                            // For example, Type Write at 40% on retry 2 gives "Flashing - Write
                            // 40% (2)". On retry 0 the suffix is left off.
                            string description = $"Flashing - {item.Value.Type} {item.Value.PercentageDone}%";
                            if (item.Value.Retry > 0)
                            {
                                description += $" ({item.Value.Retry})";
                            }

                            Send(new StateDescriptionChangedMessage(description)
                            {
                                ChannelTag = Input.ChannelTag
                            });
                        }
                    },
                    e =>
                    {
                        _logger.LogError(e, "Failed to show firmware update status");
                        Send(new StateDescriptionChangedMessage("Flashing - Failed with exception")
                        {
                            ChannelTag = Input.ChannelTag
                        });
                    })
                .DisposeWith(disposable);

        
            // The retry number is passed to the updater. An exception from creation or the update
            // becomes Failed, so the retry loop continues.
            return await firmwareUpdater.UpdateAsync(retry).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Unhandled Error in PerformFirmwareInstallationAsync");
            return FirmwareUpdaterResult.Failed;
        }
        finally
        {
            disposable.Dispose();
        }
    }

    private async ValueTask SendAsync(IBoardMessage message)
    {
        // Waits while the channel is full and throws once the writer has been completed.
        await _messages.Writer.WriteAsync(message).ConfigureAwait(false);
    }

    private void Send(IBoardMessage message)
    {
        // The result of TryWrite is ignored, so a message is lost when the channel is full or
        // completed.
        _messages.Writer.TryWrite(message);
    }

    /// <summary>
    /// Runs after each state change and does that state's work. This is the only place the Perform
    /// methods are called from.
    /// </summary>
    public override async Task SwitchedState(
        IStateMachineInformation<BoardConnectionStates, BoardConnectionCommand> stateMachine,
        IStateDefinition<BoardConnectionStates, BoardConnectionCommand>? oldState,
        IStateDefinition<BoardConnectionStates, BoardConnectionCommand> newState)
    {
        _logger.LogDebug("Switched State from {State} to {NewState} ",
            oldState is null ? "unknown" : oldState.Id,
            newState.Id);
        // The base call finishes before the state action starts, and the action is awaited before
        // this transition completes.
        await base.SwitchedState(stateMachine, oldState, newState).ConfigureAwait(false);
        try
        {
            switch (newState.Id)
            {
                case BoardConnectionStates.CheckFirmware:
                    await PerformFirmwareInstallationAsync().ConfigureAwait(false);
                    break;
                case BoardConnectionStates.Connecting:
                    await PerformOpenConnectionAsync().ConfigureAwait(false);
                    break;
                case BoardConnectionStates.Initializing:
                    await PerformInitializationAsync().ConfigureAwait(false);
                    break;
                case BoardConnectionStates.Connected:
                    await PerformProcessingAsync().ConfigureAwait(false);
                    break;
                case BoardConnectionStates.Disconnecting:
                    await PerformDisconnectAsync().ConfigureAwait(false);
                    break;
                case BoardConnectionStates.Disconnected:
                    await PerformDisconnectedAsync().ConfigureAwait(false);
                    break;
                case BoardConnectionStates.Error:
                    await PerformErrorAsync().ConfigureAwait(false);
                    break;
                case BoardConnectionStates.NotFound:
                // No work for these states: NotFound waits for Reset, and UninitializedHardware
                // waits for the start command.
                case BoardConnectionStates.UninitializedHardware:
                    break;
                default:
                    // Throws for any state value not listed. The catch below turns that into an
                    // Error command like any other failure.
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (FirmwareDetectorException ex)
        {
            _logger.LogError(ex, "Performing {NewStateId} failed", newState.Id);
            await FireAsync(BoardConnectionCommand.Error, (Reason)"Failed firmware detection").ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Performing {NewStateId} failed", newState.Id);
            // If the failing state has no Error transition, such as Disconnected or Error itself,
            // this command is declined and only logged.
            await FireAsync(BoardConnectionCommand.Error, (Reason)("Failed to switch state" + ex.Message)).ConfigureAwait(false);
        }
    }

    #endregion

    #region states actions

    private async Task PerformDisconnectAsync()
    {
        // Releases the hardware subscriptions first, so messages arriving during the reset and
        // stop below are no longer decoded or forwarded.
        _connectionsDisposables.Dispose();
        _connectionsDisposables.Clear();

        _logger.LogInformation("Disconnecting board");

        if (_hardwareCommunication is null)
        {
            return;
        }

        // The hardware is reset before it is stopped. The communication object stays assigned, and
        // PerformOpenConnectionAsync logs an error and returns when it finds it set.
        await _hardwareCommunication.ResetAsync().ConfigureAwait(false);
        await _hardwareCommunication.StopAsync().ConfigureAwait(false);
    }

    private async Task PerformInitializationAsync()
    {
        // Assumes Connecting has already created the communication object. If it is null, the
        // access throws and SwitchedState turns the exception into Error.
        await _hardwareCommunication!.ResetAsync().ConfigureAwait(false);
    }

    private async Task PerformProcessingAsync()
    {
        _logger.LogInformation("Board is ready to receive commands");
        if (_hardwareCommunication is null)
        {
            _logger.LogError("Communication is null");
            return;
        }

        // Stops any previous heartbeat before starting a new one, so re-entering Connected never
        // leaves two loops running. The _messageReceived flag keeps its value across the restart.
        await CancelHeartbeatAsync().ConfigureAwait(false);
        _heartbeatTokenSource = new CancellationTokenSource();
        // The task is given the new source's token. CancelHeartbeatAsync cancels whichever source
        // is current and waits for this task.
        _heartbeatTask = Task.Run(() => HeartbeatBackgroundTaskAsync(_heartbeatTokenSource.Token));
    }

    private async Task PerformOpenConnectionAsync()
    {
        _logger.LogDebug("Opening connection to board");
        try
        {
            HardwareCommunicationInput input = new(Input.ChannelTag);
            // A communication object that is still set makes this return without firing Connected,
            // so the machine stays in Connecting.
            if (_hardwareCommunication is not null)
            {
                _logger.LogError("HardwareCommunication should be null at this point");
                return;
            }

            _hardwareCommunication = await _hardwareCommunicationFactory
                .CreateAsync(input)
                .ConfigureAwait(false);

            _hardwareCommunication
                .Messages
                .OfType<ByteArrayMessage>()
                .SelectTry(i =>
                {
                    // The flag is set before decoding, so even bytes that fail to decode count as
                    // a heartbeat.
                    Interlocked.Exchange(ref _messageReceived, 1);
                    // Checks the level first so the bytes are copied and turned into text only
                    // when trace logging is on.
                    if (_logger.IsEnabled(LogLevel.Trace))
                    {
                        _logger.LogTrace("Decoding {Message}",
                            new string(BoardEncoding.Encoding.GetChars(i.DataFromHardware.ToArray())));
                    }
                    // The decoded message then goes through CheckInitialized before being
                    // forwarded, so an init-completed message both moves the state machine and
                    // reaches the reader.
                    return _boardMessageDecoder.ConvertToBoardMessage(i.DataFromHardware.AsSpan(), Input.ChannelTag);
                })
                .DoResult(CheckInitialized)
                .SubscribeResult(i =>
                    {
                        Send(i) ;
                    },
                    _logger, "Handling byte array message from hardware communication")
                .DisposeWith(_connectionsDisposables);

            _hardwareCommunication
                .Messages
                .OfType<BytesTransferredMessage>()
                .SelectTry(i =>
                {
                    // Maps each transfer count to a board message, with IsReceive true only for
                    // the Receive direction.
                    return new BytesTransferredBoardMessage
                    {
                        ChannelTag = Input.ChannelTag,
                        BytesTransferred = i.BytesTransferred,
                        IsReceive = i.Type == DirectionType.Receive
                    };
                })
                .SubscribeResult(i =>
                    {
                        Send(i);
                    },
                    _logger, "Handling byte transferred message from hardware communication")
                .DisposeWith(_connectionsDisposables);

            _hardwareCommunication
                .Messages
                .OfType<ExceptionHardwareMessage>()
                .SelectTry(i =>
                {
                    return i;
                })
                .SubscribeResult(i =>
                    {
                        _logger.LogError(i.Exception, "Exception from hardware communication");
                        // Only reports the exception as a message. Unlike the stopped-hardware
                        // case below, it does not change the state.
                        Send(new CustomExceptionMessage
                        {
                            Created = DateTime.Now,
                            ChannelTag = Input.ChannelTag,
                            Reason = i.Exception.GetExceptionReason("Exception from hardware communication")
                        });
                    },
                    _logger, "Handling exception message from hardware communication")
                .DisposeWith(_connectionsDisposables);
            
            _hardwareCommunication
                .Messages
                .OfType<StoppedHardwareOnErrorMessage>()
                .SelectTry(i =>
                {
                    return i;
                })
                .SelectResultAsync(async i =>
                {
                    _logger.LogError(i.Exception, "Stopped hardware on exception from hardware communication");
                    Send(new CustomExceptionMessage
                    {
                        Created = DateTime.Now,
                        ChannelTag = Input.ChannelTag,
                        Reason = i.Exception.GetExceptionReason("Stopped hardware on exception from hardware communication")
                    });
                    // A hardware stop after an error moves the connection to Error, which also
                    // stops the heartbeat.
                    await FireAsync(BoardConnectionCommand.Error, (Reason)"Stopped hardware on exception")
                        .ConfigureAwait(false);
                })
                .SubscribeResult(_logger, "Handling exception message from hardware communication")
                .DisposeWith(_connectionsDisposables);
            
            // Subscriptions are made before the communication starts, so messages sent right after
            // start are handled.
            await _hardwareCommunication.StartAsync().ConfigureAwait(false);
            await FireAsync(BoardConnectionCommand.Connected, (Reason)"performed connection").ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error handling message from hardware communication");
            // An exception from creating or starting the communication ends in Error with a
            // readable description. Subscriptions already made stay in _connectionsDisposables.
            await GoToErrorAsync("Failed to open connection to board").ConfigureAwait(false);
        }
    }

    private async Task PerformErrorAsync()
    {
        _logger.LogInformation("Stopping heartbeat");
        // Stopping the heartbeat here keeps it from firing Reset while the connection sits in
        // Error.
        await CancelHeartbeatAsync().ConfigureAwait(false);
    }

    private Task PerformDisconnectedAsync()
    {
        // The only place IsStarted is set back to false, so StartAsync's flag stays set through
        // Error and NotFound.
        State.IsStarted = false;
        return Task.CompletedTask;
    }

    #endregion

    private async Task GoToErrorAsync(string errorUserReadableDescription)
    {
        await FireAsync(BoardConnectionCommand.Error, (Reason)errorUserReadableDescription).ConfigureAwait(false);
    }

    /// <summary>
    /// Safe to call more than once: an already cancelled source is not cancelled again, and the
    /// task reference is cleared after the first wait.
    /// </summary>
    private async Task CancelHeartbeatAsync()
    {
        if (!_heartbeatTokenSource.IsCancellationRequested)
        {
            await _heartbeatTokenSource.CancelAsync().ConfigureAwait(false);
        }

        if (_heartbeatTask is not null)
        {
            // The heartbeat task catches its own cancellation, so awaiting it here completes
            // without throwing on a normal stop.
            await _heartbeatTask.ConfigureAwait(false);
            _heartbeatTask = null;
        }
    }

    /// <summary>
    /// Each interval checks whether any hardware bytes arrived since the last check. For example,
    /// with a 5 s interval, bytes at 3 s set the flag, the check at 5 s clears it, and if nothing
    /// arrives by 10 s, Reset is fired.
    /// </summary>
    private async Task HeartbeatBackgroundTaskAsync(CancellationToken token)
    {
        try
        {
            while (!token.IsCancellationRequested)
            {
                await Task.Delay(Input.HeartbeatInterval, token).ConfigureAwait(false);
                // The token is checked again after the delay so that a cancellation arriving right
                // at the end of the wait does not trigger a reset.
                if (_hardwareCommunication is not null && !token.IsCancellationRequested &&
                    _messageReceived == 0)
                {
                    // The flag is not cleared on this path, so while no bytes arrive and the token
                    // is not cancelled, the reset repeats once per interval.
                    await SendAsync(new ResettedCustomBoardMessage()
                        {
                            ChannelTag = Input.ChannelTag, Reason = "HeartbeatFailed"
                        })
                        .ConfigureAwait(false);
                    _logger.LogError("No Heartbeat received. Resetting Hardware");
                    await FireAsync(BoardConnectionCommand.Reset, (Reason)"no heartbeat received")
                        .ConfigureAwait(false);
                }
                else
                {
                    Interlocked.Exchange(ref _messageReceived, 0);
                    _logger.LogTrace("Heart is beating");
                }
            }
        }
        catch (TaskCanceledException)
        {
        }
        catch (Exception ex)
        {
            // Any other failure ends the loop after logging. The heartbeat stays stopped until
            // Connected is entered again.
            _logger.LogError(ex, "Error in HeartbeatBackgroundTask");
        }
    }
}
