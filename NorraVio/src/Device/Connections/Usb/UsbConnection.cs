/*
 * Takes one USB-attached device through its lifecycle with an Appccelerate active state machine:
 * it checks the firmware, installs it when needed, opens hardware communication, processes, and
 * disconnects. The class registers itself as an extension of that machine, so SwitchedState runs
 * the work for each state it enters, and that work fires the next command to move on. Observables
 * from the firmware detector and from hardware communication feed back into the machine through
 * Fire, and each such stream is handled one item at a time with Concat. Every state change is
 * published to the message handler. While in Processing, a background heartbeat resets the
 * hardware when no message arrived during an interval.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Appccelerate.StateMachine;
using Appccelerate.StateMachine.AsyncMachine;
using Appccelerate.StateMachine.AsyncMachine.States;
using Appccelerate.StateMachine.AsyncMachine.Transitions;
using NorraVio.Device.Connections.Usb.FirmwareDetect;
using NorraVio.Device.Connections.Usb.FirmwareUpdate;
using NorraVio.Device.Connections.Usb.HardwareCommunication;
using NorraVio.Infrastructure;
using NorraVio.Infrastructure.Enums;
using NorraVio.Infrastructure.Messages;
using NorraVio.Infrastructure.Pipeline;
using NorraVio.Tools;
using Microsoft.Extensions.Logging;

namespace NorraVio.Device.Connections.Usb;

public class UsbConnection
    : AsyncExtensionBase<UsbConnectionStates, UsbConnectionCommand>,
        IUsbConnection
{
    /// <summary>
    /// Holds resources that live as long as this object, such as the log scope, and is disposed in
    /// DisposeAsync.
    /// </summary>
    private readonly CompositeDisposable _usbConnectionDisposable = new();
    private readonly UsbConnectionInput _input;
    private readonly IHandleMessage _handler;
    private readonly IFactory<HardwareCommunicationInput, IHardwareCommunication> _hardwareCommunicationFactory;
    private readonly IFactory<FirmwareUpdaterInput, IFirmwareUpdater> _firmwareFactory;
    private readonly ILogger<UsbConnection> _logger;
    private readonly IFactory<FirmwareDetectInput, IFirmwareDetector> _firmwareDetectorFactory;
    private readonly AsyncActiveStateMachine<UsbConnectionStates, UsbConnectionCommand> _stateMachine;
    /// <summary>
    /// Created on entering Connecting. It is set back to null by the disposal callback registered
    /// in _hardwareStateDisposable.
    /// </summary>
    private IHardwareCommunication? _hardwareCommunication;
    /// <summary>
    /// Groups the hardware subscriptions with a callback that disposes the communication and clears
    /// IsInitialized, so one Dispose tears down all of them.
    /// </summary>
    private CompositeDisposable? _hardwareStateDisposable;
    private int _locIdChanged;
    /// <summary>
    /// A 0/1 flag. The MessageReceived subscription sets it and the heartbeat loop clears it.
    /// Interlocked is used because the two run on different threads.
    /// </summary>
    private int _messageReceived;
    private Task? _heartbeatTask;
    /// <summary>
    /// Replaced on each entry into Processing, because a cancelled source cannot be reused.
    /// </summary>
    private CancellationTokenSource _heartbeatTokenSource = new();
    /// <summary>
    /// Subscriptions on the current firmware detector; cleared by CleanupFirmwareDetectionAsync.
    /// </summary>
    private CompositeDisposable? _detectDisposable;
    /// <summary>
    /// Ensures the ConnectionDetectedMessage goes out at most once per instance.
    /// </summary>
    private bool _connectedDetectedSend;
    private IFirmwareDetector? _firmwareDetector;
    /// <summary>
    /// Set first in DisposeAsync so that SwitchedState callbacks arriving during teardown do no
    /// further work.
    /// </summary>
    private bool _isDisposed;

    public UsbConnection(
        UsbConnectionInput input,
        ILogger<UsbConnection> logger,
        IFactory<FirmwareDetectInput, IFirmwareDetector> firmwareDetectorFactory,
        IFactory<HardwareCommunicationInput, IHardwareCommunication> hardwareCommunicationFactory,
        IFactory<FirmwareUpdaterInput, IFirmwareUpdater> firmwareFactory,
        IHandleMessage handler)
    {
        _input = input;
        _logger = logger;
        // Ties a log scope carrying the connection id to this object's lifetime.
        _logger
            .BeginLogScope<UsbConnection>(_input.ConnectionId)
            .DisposeWith(_usbConnectionDisposable);
        _firmwareDetectorFactory = firmwareDetectorFactory;
        _hardwareCommunicationFactory = hardwareCommunicationFactory;
        _firmwareFactory = firmwareFactory;
        _handler = handler;
        // Starts with an empty firmware version. PerformCheckFirmwareAsync treats string.Empty as
        // "no version reported yet".
        State = new UsbConnectionState(input.ConnectionId, string.Empty, BoardTypeEnum.NoHardware);

        _stateMachine = StateMachineDefinition()
            .Build()
            .CreateActiveStateMachine();
        // Registering this instance makes the overrides below receive the machine's callbacks.
        // Without it, SwitchedState would never run the per-state work.
        _stateMachine.AddExtension(this);
        // A command with no transition from the current state is only logged here. For example,
        // Next fired while in Processing is declined, because only Close and Error are defined
        // there.
        _stateMachine.TransitionDeclined += (_, args) =>
        {
            _logger.LogWarning(
                "Invalid Transaction in StateMachine. State :{State}, Command:{Command}",
                args.StateId,
                args.EventId);
        };
        // Any exception during a transition sends the machine to Error. From Error, only Reset
        // leads back to Connecting. NoHardware and Disconnected define no Error transition, so
        // this fire is declined in those states.
        _stateMachine.TransitionExceptionThrown += (_, args) =>
        {
            _logger.LogError(
                args.Exception,
                "Exception in changing State. State: {State}, Command: {Command}. Firing Error.",
                args.StateId,
                args.EventId);

            _stateMachine.Fire(UsbConnectionCommand.Error);
        };
    }

    /// <summary>
    /// Updates State.Current before publishing, so readers of State and receivers of the message
    /// see the same value.
    /// </summary>
    private async Task SetStateAsync(UsbConnectionStates item)
    {
        State.Current = item;
        await _handler.AppendToQueueAsync(new ConnectionStateChanged
        {
            ConnectionId = _input.ConnectionId.Id,
            State = item,
            BoardType = State.BoardType
        }).ConfigureAwait(false);
    }

    public UsbConnectionState State { get; }

    public UsbConnectionInput Input => _input;

    public override Task FiringEvent(
        IStateMachineInformation<UsbConnectionStates, UsbConnectionCommand> stateMachine,
        ref UsbConnectionCommand eventId, ref object? eventArgument)
    {
        _logger.LogInformation("Firing Event. Event : {Event}", eventId);
        return base.FiringEvent(stateMachine, ref eventId, ref eventArgument);
    }

    /// <summary>
    /// The following hooks only log and then pass through to the base implementation. EventId can
    /// be missing, for example when the initial state is entered on Start, so it is logged as
    /// "missing".
    /// </summary>
    public override Task SkippedTransition(
        IStateMachineInformation<UsbConnectionStates, UsbConnectionCommand> stateMachineInformation,
        ITransitionDefinition<UsbConnectionStates, UsbConnectionCommand> transitionDefinition,
        ITransitionContext<UsbConnectionStates, UsbConnectionCommand> context)
    {
        _logger.LogWarning(
            "Skipped Transition. Source State {SourceState}, Destination State {DestinationState}, Transition {Transition} ",
            transitionDefinition.Source.Id,
            transitionDefinition.Target.Id,
            context.EventId.IsMissing ? "missing" : context.EventId.Value);
        return base.SkippedTransition(stateMachineInformation, transitionDefinition, context);
    }

    public override Task HandlingGuardException(
        IStateMachineInformation<UsbConnectionStates, UsbConnectionCommand> stateMachine,
        ITransitionDefinition<UsbConnectionStates, UsbConnectionCommand> transitionDefinition,
        ITransitionContext<UsbConnectionStates, UsbConnectionCommand> transitionContext,
        ref Exception exception)
    {
        _logger.LogError(
            exception,
            "Error in guarded Action. Source State {SourceState}, Destination State {DestinationState}, Transition {Transition} ",
            transitionDefinition.Source.Id,
            transitionDefinition.Target.Id,
            transitionContext.EventId.IsMissing ? "missing" : transitionContext.EventId.Value);
        return base.HandlingGuardException(stateMachine, transitionDefinition, transitionContext, ref exception);
    }

    public override Task HandlingEntryActionException(
        IStateMachineInformation<UsbConnectionStates, UsbConnectionCommand> stateMachine,
        IStateDefinition<UsbConnectionStates, UsbConnectionCommand> stateDefinition,
        ITransitionContext<UsbConnectionStates, UsbConnectionCommand> context, ref Exception exception)
    {
        _logger.LogError(
            exception,
            "Error in entry Action. State {State} using Transition {Transition} ",
            stateDefinition.Id,
            context.EventId.IsMissing ? "missing" : context.EventId.Value);
        return base.HandlingEntryActionException(stateMachine, stateDefinition, context, ref exception);
    }

    public override Task HandlingExitActionException(
        IStateMachineInformation<UsbConnectionStates, UsbConnectionCommand> stateMachine,
        IStateDefinition<UsbConnectionStates, UsbConnectionCommand> stateDefinition,
        ITransitionContext<UsbConnectionStates, UsbConnectionCommand> context, ref Exception exception)
    {
        _logger.LogError(
            exception,
            "Error in exit Action. State {State} using Transition {Transition} ",
            stateDefinition.Id,
            context.EventId.IsMissing ? "missing" : context.EventId.Value);
        return base.HandlingExitActionException(stateMachine, stateDefinition, context, ref exception);
    }

    public override Task EnteringState(
        IStateMachineInformation<UsbConnectionStates, UsbConnectionCommand> stateMachine,
        IStateDefinition<UsbConnectionStates, UsbConnectionCommand> state,
        ITransitionContext<UsbConnectionStates, UsbConnectionCommand> context)
    {
        _logger.LogInformation(
            "Entering State {State} using Transition {Transition} ",
            state.Id,
            context.EventId.IsMissing ? "missing" : context.EventId.Value);
        return base.EnteringState(stateMachine, state, context);
    }

    /// <summary>
    /// Central dispatcher: each entered state runs its work, which usually fires the command that
    /// leaves that state. Only afterwards is the state published.
    /// </summary>
    public override async Task SwitchedState(
        IStateMachineInformation<UsbConnectionStates, UsbConnectionCommand> stateMachine,
        IStateDefinition<UsbConnectionStates, UsbConnectionCommand>? oldState,
        IStateDefinition<UsbConnectionStates, UsbConnectionCommand> newState)
    {
        if (_isDisposed)
        {
            _logger.LogDebug("UsbConnection is already disposed");
            return;
        }

        // Each state's work starts 100 ms after the switch.
        await Task.Delay(100).ConfigureAwait(false);
        switch (newState.Id)
        {
            case UsbConnectionStates.NoHardware:
                await SendConnectionDetectedMessageAsync().ConfigureAwait(false);
                break;
            case UsbConnectionStates.CheckFirmware:
                await PerformCheckFirmwareAsync().ConfigureAwait(false);
                break;
            case UsbConnectionStates.InstallFirmware:
                await PerformFirmwareInstallationAsync().ConfigureAwait(false);
                break;
            case UsbConnectionStates.Connecting:
                await PerformOpenConnectionAsync().ConfigureAwait(false);
                break;
            case UsbConnectionStates.Processing:
                await PerformProcessingAsync().ConfigureAwait(false);
                break;
            case UsbConnectionStates.Disconnecting:
                await PerformDisconnectAsync().ConfigureAwait(false);
                break;
            case UsbConnectionStates.Disconnected:
                await PerformDisconnectedAsync().ConfigureAwait(false);
                break;
            // Error does no work here. Recovery waits for a Reset, for example from
            // ResetHardwareAsync.
            case UsbConnectionStates.Error:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // Published only after the state's work has finished. For example, the change to
        // Connecting is reported after hardware processing has already been started.
        await SetStateAsync(newState.Id).ConfigureAwait(false);
        _logger.LogInformation(
            "Switched State from {State} to {NewState} ",
            oldState == null ? "unknown" : oldState.Id,
            newState.Id);
        await base.SwitchedState(stateMachine, oldState, newState).ConfigureAwait(false);
    }

    public override Task ExecutingTransition(
        IStateMachineInformation<UsbConnectionStates, UsbConnectionCommand> stateMachine,
        ITransitionDefinition<UsbConnectionStates, UsbConnectionCommand> transitionDefinition,
        ITransitionContext<UsbConnectionStates, UsbConnectionCommand> transitionContext)
    {
        _logger.LogInformation(
            "State Changing from {State} to {NewState} using Command {Command}",
            transitionDefinition.Source.Id,
            transitionDefinition.Target.Id,
            transitionContext.EventId.Value);
        return base.ExecutingTransition(stateMachine, transitionDefinition, transitionContext);
    }

    public override async Task ExecutedTransition(
        IStateMachineInformation<UsbConnectionStates, UsbConnectionCommand> stateMachine,
        ITransitionDefinition<UsbConnectionStates, UsbConnectionCommand> transitionDefinition,
        ITransitionContext<UsbConnectionStates, UsbConnectionCommand> transitionContext)
    {
        _logger.LogInformation(
            "State Changed from {State} to {NewState} using Command {Command}",
            transitionDefinition.Source.Id,
            transitionDefinition.Target.Id,
            transitionContext.EventId.Value);
        await base.ExecutedTransition(stateMachine, transitionDefinition, transitionContext).ConfigureAwait(false);
    }


    /// <summary>
    /// Main path: NoHardware -Next-&gt; CheckFirmware -Next-&gt; Connecting -Next-&gt; Processing
    /// -Close-&gt; Disconnecting -Next-&gt; Disconnected. When firmware is invalid, CheckFirmware
    /// -Install-&gt; InstallFirmware, and Next returns to CheckFirmware to check again after
    /// flashing.
    /// </summary>
    private StateMachineDefinitionBuilder<UsbConnectionStates, UsbConnectionCommand>
        StateMachineDefinition()
    {
        var builder = new StateMachineDefinitionBuilder<UsbConnectionStates, UsbConnectionCommand>();

        builder.WithInitialState(UsbConnectionStates.NoHardware);

        builder.In(UsbConnectionStates.NoHardware)
            .On(UsbConnectionCommand.Next)
            .Goto(UsbConnectionStates.CheckFirmware);

        builder.In(UsbConnectionStates.CheckFirmware)
            .On(UsbConnectionCommand.Next)
            .Goto(UsbConnectionStates.Connecting)
            .On(UsbConnectionCommand.Install)
            .Goto(UsbConnectionStates.InstallFirmware)
            .On(UsbConnectionCommand.Error)
            .Goto(UsbConnectionStates.Error);

        builder.In(UsbConnectionStates.InstallFirmware)
            .On(UsbConnectionCommand.Next)
            .Goto(UsbConnectionStates.CheckFirmware)
            .On(UsbConnectionCommand.Error)
            .Goto(UsbConnectionStates.Error);

        builder.In(UsbConnectionStates.Connecting)
            .On(UsbConnectionCommand.Next)
            .Goto(UsbConnectionStates.Processing)
            .On(UsbConnectionCommand.Error)
            .Goto(UsbConnectionStates.Error);

        builder.In(UsbConnectionStates.Processing)
            .On(UsbConnectionCommand.Close)
            .Goto(UsbConnectionStates.Disconnecting)
            .On(UsbConnectionCommand.Error)
            .Goto(UsbConnectionStates.Error);

        builder.In(UsbConnectionStates.Disconnecting)
            .On(UsbConnectionCommand.Next)
            .Goto(UsbConnectionStates.Disconnected)
            .On(UsbConnectionCommand.Error)
            .Goto(UsbConnectionStates.Error);

        // Reset from Disconnected or Error resumes at Connecting, skipping the firmware check.
        builder.In(UsbConnectionStates.Disconnected)
            .On(UsbConnectionCommand.Reset)
            .Goto(UsbConnectionStates.Connecting);


        builder.In(UsbConnectionStates.Error)
            .On(UsbConnectionCommand.Reset)
            .Goto(UsbConnectionStates.Connecting);

        return builder;
    }

    /// <summary>
    /// Resets the device only while Processing. In other states it fires Reset, which the machine
    /// accepts only from Disconnected or Error and declines everywhere else.
    /// </summary>
    public async Task ResetHardwareAsync()
    {
        if (_hardwareCommunication == null)
        {
            _logger.LogWarning("Cannot Reset Hardware with no Hardware present");
            return;
        }

        if (State.Current != UsbConnectionStates.Processing)
        {
            _logger.LogWarning("The channel is not processing and cant reset. Trying to reconnect and reset");
            await _stateMachine.Fire(UsbConnectionCommand.Reset).ConfigureAwait(false);
            return;
        }

        // Cleared before the reset so that the next WaitingForInitialize is not completed
        // automatically; SetHardwareInitializedAsync must be called again.
        State.IsInitialized = false;
        await _hardwareCommunication.ResetAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Before Connecting has created the communication, the sequence is logged and dropped.
    /// </summary>
    public async Task ExecuteCommandSequenceAsync(SerialCommandSequence commandSequence)
    {
        if (_hardwareCommunication == null)
        {
            _logger.LogError("Hardware Communication is null");
            return;
        }

        await _hardwareCommunication.WriteCommandAsync(commandSequence).ConfigureAwait(false);
    }

    /// <summary>
    /// The handler is started before the machine, so the ConnectionDetectedMessage queued on
    /// entering NoHardware has somewhere to go. Then Next leaves NoHardware for CheckFirmware.
    /// Calling this twice throws.
    /// </summary>
    public async Task StartAsync()
    {
        if (_stateMachine.IsRunning)
        {
            throw new InvalidOperationException("Already running");
        }

        State.IsStarted = true;
        await StartDependenciesAsync().ConfigureAwait(false);
        await _stateMachine.Start().ConfigureAwait(false);
        await _stateMachine.Fire(UsbConnectionCommand.Next).ConfigureAwait(false);
    }

    /// <summary>
    /// Close is accepted only in Processing; elsewhere it is declined and logged. The removal
    /// message is sent in either case.
    /// </summary>
    public async Task StopAsync()
    {
        if (!_stateMachine.IsRunning)
        {
            throw new InvalidOperationException("Not Started");
        }

        await _stateMachine.Fire(UsbConnectionCommand.Close).ConfigureAwait(false);
        await SendConnectionRemovedAsync().ConfigureAwait(false);
    }

    private async Task StartDependenciesAsync()
    {
        await _handler.StartAsync(_input.ConnectionId).ConfigureAwait(false);
    }

    /// <summary>
    /// Stored on the input as well, so that later UpdateDisplayAsync calls resend the new alias.
    /// </summary>
    public Task ChangeDeviceAliasAsync(string deviceAlias)
    {
        _input.DeviceAlias = deviceAlias;
        return ExecuteCommandSequenceAsync(SerialCommandSequence.CreateSetDisplayDeviceAlias(_input.DeviceAlias));
    }

    /// <summary>
    /// The flag is remembered, so a communication created later, or a later WaitingForInitialize
    /// state, completes initialization without another call.
    /// </summary>
    public async Task SetHardwareInitializedAsync()
    {
        State.IsInitialized = true;

        if (_hardwareCommunication != null)
        {
            await _hardwareCommunication.InitialisingCompleteAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Forwards to the detector only if detection is running. Otherwise PerformCheckFirmwareAsync
    /// forwards the stored value once its detector has started.
    /// </summary>
    public Task SetFirmwareVersionAsync(string firmwareVersion)
    {
        State.FirmwareVersion = firmwareVersion;
        _firmwareDetector?.FirmwareVersionDetectedAsync(State.FirmwareVersion);
        return Task.CompletedTask;
    }

    public Task SetBoardTypeAsync(BoardTypeEnum boardType)
    {
        State.BoardType = boardType;
        return Task.CompletedTask;
    }

    public async Task UpdateDisplayAsync()
    {
        if (_hardwareCommunication == null)
        {
            return;
        }

        // Only a Mainboard gets the display update; IP address and alias are sent in one sequence.
        if (State.BoardType == BoardTypeEnum.Mainboard)
        {
            var commandSequence = SerialCommandSequence.CreateSetDisplayDeviceIp(_input.IpAddress)
                .AddSetDisplayDeviceAlias(_input.DeviceAlias);
            await _hardwareCommunication.WriteCommandAsync(commandSequence).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// The heartbeat is cancelled and awaited before the hardware subscriptions are disposed, so it
    /// cannot reset a disposed communication. State is disposed last.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        _isDisposed = true;
        await CancelHeartbeatAsync().ConfigureAwait(false);
        _hardwareStateDisposable?.Dispose();
        _hardwareStateDisposable = null;
        await _handler.StopAsync().ConfigureAwait(false);

        if (_stateMachine.IsRunning)
        {
            await _stateMachine.Stop().ConfigureAwait(false);
        }

        _usbConnectionDisposable.Dispose();
        State.Dispose();
    }

    /// <summary>
    /// Runs on entering Connecting, including after a Reset. A communication group left from an
    /// earlier round is disposed first; its callback disposes the old communication and clears
    /// IsInitialized.
    /// </summary>
    private async Task PerformOpenConnectionAsync()
    {
        _logger.LogDebug("PerformOpenConnectionAsync");
        var input = new HardwareCommunicationInput(_input.ConnectionId, _handler);
        if (_hardwareStateDisposable != null)
        {
            _logger.LogWarning("HardwareCommunication was already created. Disposing and recreating");
            _hardwareStateDisposable.Dispose();
            _hardwareStateDisposable = null;
        }

        _hardwareCommunication = await _hardwareCommunicationFactory.CreateAsync(input).ConfigureAwait(false);
        // A device already marked initialized, for example by SetHardwareInitializedAsync before
        // this state, has the new communication told right away.
        if (State.IsInitialized)
        {
            await _hardwareCommunication.InitialisingCompleteAsync().ConfigureAwait(false);
        }

        _hardwareStateDisposable = new CompositeDisposable();
        // Disposable.Create takes a synchronous action, so the async dispose is blocked on here.
        _hardwareStateDisposable.Add(Disposable.Create(() =>
        {
            _hardwareCommunication!.DisposeAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            _hardwareCommunication = null;
            State.IsInitialized = false;
        }));

        // Each hardware state change is handled by one async step. Concat makes each step finish
        // before the next begins, so for example a Closed followed by an Error is handled in that
        // order.
        _hardwareCommunication.State.Changes.Select(item => Observable.FromAsync(async () =>
                await HandleHardwareCommunicationStateAsync(item).ConfigureAwait(false)))
            .Concat()
            .Subscribe()
            .DisposeWith(_hardwareStateDisposable);

        // Any received message counts as a heartbeat for the current interval.
        _hardwareCommunication.State.MessageReceived
            .Do(_ => Interlocked.Exchange(ref _messageReceived, 1))
            .Subscribe()
            .DisposeWith(_hardwareStateDisposable);
        await _hardwareCommunication.StartProcessingAsync().ConfigureAwait(false);
        await Task.Delay(10).ConfigureAwait(false);
        // Moves Connecting to Processing once processing has been started.
        await _stateMachine.Fire(UsbConnectionCommand.Next).ConfigureAwait(false);
    }

    /// <summary>
    /// Translates hardware states into machine commands. Closed fires Next, which moves
    /// Disconnecting to Disconnected. Error fires Error. Intermediate states are ignored.
    /// </summary>
    private async Task HandleHardwareCommunicationStateAsync(HardwareCommunicationStates item)
    {
        if (_hardwareCommunication == null)
        {
            throw new InvalidOperationException("HardwareCommunication is null");
        }

        _logger.LogInformation("Switched State from Hardware to State {State}", item);
        switch (item)
        {
            case HardwareCommunicationStates.Closed:
                await CancelHeartbeatAsync().ConfigureAwait(false);
                await _stateMachine.Fire(UsbConnectionCommand.Next).ConfigureAwait(false);
                break;
            case HardwareCommunicationStates.Opening:
                break;
            case HardwareCommunicationStates.Processing:
                break;
            case HardwareCommunicationStates.WaitingForInitialize:
                // Completes initialization only if it was already signalled; otherwise it waits
                // for SetHardwareInitializedAsync.
                if (State.IsInitialized)
                {
                    await _hardwareCommunication.InitialisingCompleteAsync().ConfigureAwait(false);
                }

                break;
            case HardwareCommunicationStates.Error:
                await CancelHeartbeatAsync().ConfigureAwait(false);
                await _stateMachine.Fire(UsbConnectionCommand.Error).ConfigureAwait(false);
                break;
            case HardwareCommunicationStates.Closing:
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(item), item, null);
        }
    }

    /// <summary>
    /// Clears both flags so a later Reset starts hardware initialization from scratch.
    /// </summary>
    private Task PerformDisconnectedAsync()
    {
        State.IsStarted = false;
        State.IsInitialized = false;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Runs each time CheckFirmware is entered, including after an installation. Any live
    /// subscriptions from the previous round are dropped and a fresh detector is created.
    /// </summary>
    private async Task PerformCheckFirmwareAsync()
    {
        if (_detectDisposable is { IsDisposed: false })
        {
            _detectDisposable.Dispose();
        }

        _detectDisposable = new CompositeDisposable();
        _logger.LogInformation("PerformCheckFirmwareAsync");
        _firmwareDetector = await _firmwareDetectorFactory.CreateAsync(
                new FirmwareDetectInput(
                    _input.ConnectionId,
                    _handler))
            .ConfigureAwait(false);

        // On a detector error, detection is cleaned up before Error is fired, so the detector does
        // not outlive the check.
        _firmwareDetector.State.Changes
            .Where(item => item == FirmwareDetectStates.Error).Select(item =>
                Observable.FromAsync(async () =>
                {
                    _logger.LogError("Not able to detect Firmware due to an error");
                    await CleanupFirmwareDetectionAsync().ConfigureAwait(false);
                    await FireAsync(UsbConnectionCommand.Error).ConfigureAwait(false);
                    return item;
                })).Concat()
            .Subscribe()
            .DisposeWith(_detectDisposable);


        // True fires Next (to Connecting); false fires Install (to InstallFirmware). Cleanup runs
        // first in both cases.
        _firmwareDetector.State.ValidFirmwareFound.Do(item =>
                _logger.LogInformation("Firmware detection resulted in {Result}", item)).Select(item =>
                Observable.FromAsync(async () =>
                {
                    await CleanupFirmwareDetectionAsync().ConfigureAwait(false);
                    await FireAsync(item ? UsbConnectionCommand.Next : UsbConnectionCommand.Install)
                        .ConfigureAwait(false);
                })).Concat()
            .Subscribe()
            .DisposeWith(_detectDisposable);
        await _firmwareDetector.StartAsync().ConfigureAwait(false);

        // A version may have been reported before this detector existed.
        // ExecuteFirmwareUpdateAsync clears it, so after flashing, the check waits for a newly
        // reported version instead.
        if (State.FirmwareVersion != string.Empty)
        {
            await _firmwareDetector.FirmwareVersionDetectedAsync(State.FirmwareVersion)
                .ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Called from inside the detector's own subscriptions. Errors are logged, not thrown, so the
    /// Fire that follows still runs.
    /// </summary>
    private async Task CleanupFirmwareDetectionAsync()
    {
        try
        {
            _logger.LogInformation("Cleaning up Detection");
            _detectDisposable?.Dispose();
            _logger.LogTrace("Detect-Disposable disposed");
            if (_firmwareDetector != null)
            {
                await _firmwareDetector.DisposeAsync().ConfigureAwait(false);
                _logger.LogTrace("FirmwareDetector Disposed");
            }

            _firmwareDetector = null;
            _detectDisposable = null;
            _logger.LogInformation("Cleaned up Detection");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Unhandled Error");
        }
    }

    private async Task FireAsync(UsbConnectionCommand command)
    {
        _logger.LogTrace("Firing Command {Command}", command);
        await _stateMachine.Fire(command).ConfigureAwait(false);
    }

    /// <summary>
    /// Resets the device and stops processing. When the hardware later reports Closed,
    /// HandleHardwareCommunicationStateAsync fires Next to reach Disconnected.
    /// </summary>
    private async Task PerformDisconnectAsync()
    {
        _logger.LogInformation("PerformDisconnectAsync");
        if (_hardwareCommunication == null)
        {
            return;
        }

        await _hardwareCommunication.ResetAsync().ConfigureAwait(false);

        await _hardwareCommunication.StopProcessingAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Cancels the loop and then awaits it, so the caller continues only after the heartbeat has
    /// stopped. The loop catches its own cancellation, so the await does not throw for that.
    /// </summary>
    private async Task CancelHeartbeatAsync()
    {
        _heartbeatTokenSource.Cancel();
        if (_heartbeatTask != null)
        {
            await _heartbeatTask.ConfigureAwait(false);
        }
    }

    /// <summary>
    /// An exception is logged and Error is fired, so the machine leaves InstallFirmware.
    /// </summary>
    private async Task PerformFirmwareInstallationAsync()
    {
        try
        {
            _logger.LogInformation("Executing Firmware-Update.");
            var firmwareUpdater = await _firmwareFactory.CreateAsync(
                new FirmwareUpdaterInput(
                    _input.ConnectionId))
                .ConfigureAwait(false);
            var result = await ExecuteFirmwareUpdateAsync(firmwareUpdater).ConfigureAwait(false);
            if (result)
            {
                await _stateMachine.Fire(UsbConnectionCommand.Next).ConfigureAwait(false);
            }
            else
            {
                await _stateMachine.Fire(UsbConnectionCommand.Error).ConfigureAwait(false);
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Unhandled Error in PerformFirmwareInstallationAsync");
            await _stateMachine.Fire(UsbConnectionCommand.Error).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Tries the update up to Input.MaxRetryFirmwareInstallation times and waits for the configured
    /// reboot delay after each attempt. For example, with a limit of 3 and constant failure,
    /// counter goes 1, 2, 3; at 3 the loop ends and false is returned. A first-try success ends
    /// after one attempt.
    /// </summary>
    private async Task<bool> ExecuteFirmwareUpdateAsync(IFirmwareUpdater firmwareUpdater)
    {
        // Cleared so the following CheckFirmware does not reuse the version reported before
        // flashing.
        State.FirmwareVersion = string.Empty;
        var counter = 0;
        var retryUpdate = true;
        var updateSuccessful = false;

        // Each progress item is queued as a FlashProgressMessage carrying counter as read when the
        // message is built. Concat keeps the messages in order.
        using var updateStatusSubscription = firmwareUpdater.UpdateStatus.Select(item => Observable.FromAsync(async () =>
        {
            await _handler.AppendToQueueAsync(
                new FlashProgressMessage(
                    item.Type,
                    item.PercentageDone,
                    counter)).ConfigureAwait(false);
        })).Concat().Subscribe();

        while (retryUpdate)
        {
            updateSuccessful = await firmwareUpdater.UpdateAsync(counter).ConfigureAwait(false);
            retryUpdate = !updateSuccessful;
            if (++counter == Input.MaxRetryFirmwareInstallation)
            {
                retryUpdate = false;
            }

            _logger.LogInformation("Waiting 2 Seconds for Board to reboot..");
            await Task.Delay(_input.MillisecondsDelayForResetAfterFirmwareInstall)
                .ConfigureAwait(false);
        }

        firmwareUpdater.Dispose();

        return updateSuccessful;
    }

    /// <summary>
    /// After the display update, a new heartbeat loop starts with its own token source, because
    /// earlier sources have been cancelled.
    /// </summary>
    private async Task PerformProcessingAsync()
    {
        _logger.LogInformation("Reached Processing-Step");
        if (_hardwareCommunication == null)
        {
            _logger.LogError("Communication is null");
            return;
        }

        await UpdateDisplayAsync().ConfigureAwait(false);

        _heartbeatTokenSource = new CancellationTokenSource();
        _heartbeatTask = Task.Run(() => HeartbeatBackgroundTaskAsync(_heartbeatTokenSource.Token));
    }

    /// <summary>
    /// At each interval, a missing message triggers a reset; otherwise the flag is cleared for the
    /// next interval. For example, with a 5 s interval and a message at 3 s, the check at 5 s
    /// clears the flag; if nothing arrives by 10 s, the device is reset. The flag stays 0 after a
    /// reset, so every silent interval resets again.
    /// </summary>
    private async Task HeartbeatBackgroundTaskAsync(CancellationToken token)
    {
        try
        {
            while (!token.IsCancellationRequested)
            {
                await Task.Delay(_input.HeartbeatInterval, token).ConfigureAwait(false);
                if (_hardwareCommunication != null && !token.IsCancellationRequested && _messageReceived == 0)
                {
                    _logger.LogError("No Heartbeat received. Resetting Hardware");
                    await _hardwareCommunication.ResetAsync().ConfigureAwait(false);
                }
                else
                {
                    Interlocked.Exchange(ref _messageReceived, 0);
                    _logger.LogDebug("Heart is beating.");
                }
            }
        }
        catch (TaskCanceledException)
        {
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error in HeartbeatBackgroundTask");
        }
    }

    private async Task SendConnectionDetectedMessageAsync()
    {
        if (_connectedDetectedSend)
        {
            return;
        }

        _connectedDetectedSend = true;

        var connectionDetectedMessage = new ConnectionDetectedMessage(
            _input.ConnectionId.Id,
            $"{_input.ConnectionId.Description}-{_input.ConnectionId.SerialNumberShort}",
            _input.ConnectionId.TesterSerialNumber,
            BoardTypeEnum.NoHardware.ToString(),
            UsbConnectionStates.NoHardware.ToString(),
            _input.ConnectionId.TesterType,
            _input.ConnectionId.Path);
        _logger.LogInformation("Added new Connection. ConnectionId:{@ConnectionId}", _input.ConnectionId);
        await _handler.AppendToQueueAsync(connectionDetectedMessage).ConfigureAwait(false);
    }

    private async Task SendConnectionRemovedAsync()
    {
        // Sent from StopAsync whether or not the Close command was accepted.
        await _handler.AppendToQueueAsync(
            new ConnectionRemovedMessage(
                _input.ConnectionId.Id,
                _input.ConnectionId.Path,
                _input.ConnectionId.Description)).ConfigureAwait(false);
        _logger.LogInformation("{SerialNumber} -> SendConnectionRemovedAsync", _input.ConnectionId);
    }
}
