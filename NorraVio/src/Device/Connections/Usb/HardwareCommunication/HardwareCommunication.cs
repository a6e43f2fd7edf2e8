/*
 * Drives one FTDI USB serial connection through a state machine and, while it is running, a
 * background loop that reads incoming bytes and writes queued command sequences. The public
 * lifecycle methods each take a one-slot semaphore with a 5 second timeout, check the current
 * state and fire an event. The ExecutedTransition hook then runs the work for the state just
 * entered: Opening configures the device, WaitingForInitialize starts the loop, and Processing
 * sets IsInitialized, which the loop checks before it writes. Closing and the Error entry action
 * cancel the loop, wait for it, clear the queue and close the device. The expected order is
 * StartProcessingAsync, InitialisingCompleteAsync, StopProcessingAsync, then DisposeAsync.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Appccelerate.StateMachine;
using Appccelerate.StateMachine.AsyncMachine;
using Appccelerate.StateMachine.AsyncMachine.Transitions;
using NorraVio.Device.Connections.Usb.FluentInterface;
using NorraVio.Infrastructure;
using NorraVio.Infrastructure.Enums;
using NorraVio.Infrastructure.Ftdi;
using NorraVio.Infrastructure.Messages;
using NorraVio.Tools;
using Microsoft.Extensions.Logging;
using Status = NorraVio.Infrastructure.Ftdi.FT_STATUS;

namespace NorraVio.Device.Connections.Usb.HardwareCommunication;

public class HardwareCommunication
    : AsyncExtensionBase<HardwareCommunicationStates, HardwareCommunicationCommands>, IHardwareCommunication,
        IAsyncDisposable
{
    
    /// <summary>
    /// Zero is passed as the XON/XOFF characters while flow control is switched off, where they
    /// have no effect.
    /// </summary>
    private const byte X0 = 0x00;
    /// <summary>
    /// 0x11 and 0x13 are the standard DC1/DC3 XON and XOFF control characters, given alongside
    /// RTS/CTS flow control.
    /// </summary>
    private const byte XOn = 0x11;
    private const byte XOff = 0x13;

    /// <summary>
    /// SendCommandToFtdi counts every Write call, the first included, so a command gets at most 11
    /// calls before the connection is forced faulted.
    /// </summary>
    private const int MaxWriteRetries = 10;

    /// <summary>
    /// One slot, so at most one of InitialisingCompleteAsync, StartProcessingAsync,
    /// StopProcessingAsync and ResetAsync runs at a time; a caller that waits longer than
    /// _channelAvailableTimeOut fires Error instead.
    /// </summary>
    private readonly SemaphoreSlim _channelAvailable = new(1, 1);

    private readonly int _channelAvailableTimeOut;

    /// <summary>
    /// Filled by WriteCommandAsync and drained by the background loop; every access except the
    /// Count check in WriteAllCommandsAsync locks on the queue itself. Reset in Processing, Closing
    /// and Error clear it.
    /// </summary>
    private readonly Queue<SerialCommandSequence> _commandSequences = new();
    private readonly IFluentFtdi _fluentFtdi;
    private readonly ILogger<HardwareCommunication> _logger;

    private readonly IInputOutputMetrics _metrics;

    private readonly AsyncActiveStateMachine<HardwareCommunicationStates, HardwareCommunicationCommands> _stateMachine;

    /// <summary>
    /// Every executed transition publishes its target state here, and State is built on this
    /// stream.
    /// </summary>
    private readonly Subject<HardwareCommunicationStates> _statusSubject = new();
    /// <summary>
    /// Gets true after each successful read; State only sees it sampled once per second, so a burst
    /// of reads gives at most one notification per second.
    /// </summary>
    private readonly Subject<bool> _messageReceivedSubject = new();
    /// <summary>
    /// Holds the subjects, the semaphore, the FTDI wrapper and State, so one Dispose in
    /// DisposeAsync releases them all.
    /// </summary>
    private readonly CompositeDisposable _hardwareCommunicationDisposable = new();

    private bool _isDisposed;

    /// <summary>
    /// 1 while ProcessCycleAsync is inside its loop and 0 otherwise; WaitForListenerTaskToStopAsync
    /// polls it to know when the loop has ended.
    /// </summary>
    private int _processCycleRunning;

    /// <summary>
    /// Replaced on each entry into WaitingForInitialize and cancelled by
    /// WaitForListenerTaskToStopAsync to stop the loop started with it.
    /// </summary>
    private CancellationTokenSource? _tokenSource;

    public HardwareCommunication(
        ILogger<HardwareCommunication> logger,
        IFactory<Unit, IFluentFtdi> fluentFtdiFactory,
        HardwareCommunicationInput input,
        IInputOutputMetrics metrics)
    {
        Input = input;
        _logger = logger;
        _metrics = metrics;

        _statusSubject.DisposeWith(_hardwareCommunicationDisposable);
        _messageReceivedSubject.DisposeWith(_hardwareCommunicationDisposable);
        _channelAvailable.DisposeWith(_hardwareCommunicationDisposable);

        _fluentFtdi = fluentFtdiFactory.Create(Unit.Default);
        _fluentFtdi.DisposeWith(_hardwareCommunicationDisposable);

        _channelAvailableTimeOut = 5000;

        // Sample emits the latest value once per one-second period, and only for periods in which
        // a value arrived.
        State = new HardwareCommunicationState(_statusSubject,
            _messageReceivedSubject.Sample(TimeSpan.FromSeconds(1)), false);
        State.DisposeWith(_hardwareCommunicationDisposable);

        // Close from Error goes straight to Closed and skips Closing, since the Error entry action
        // has already closed the device. Error from Error re-enters the state and runs
        // PerformErrorAsync again, and Reset is the other way out of Error.
        var builder = new StateMachineDefinitionBuilder<HardwareCommunicationStates, HardwareCommunicationCommands>();
        builder.In(HardwareCommunicationStates.Closed)
            .On(HardwareCommunicationCommands.Next).Goto(HardwareCommunicationStates.Opening)
            .On(HardwareCommunicationCommands.Error).Goto(HardwareCommunicationStates.Error);
        builder.In(HardwareCommunicationStates.Opening)
            .On(HardwareCommunicationCommands.Close).Goto(HardwareCommunicationStates.Closing)
            .On(HardwareCommunicationCommands.Next).Goto(HardwareCommunicationStates.WaitingForInitialize)
            .On(HardwareCommunicationCommands.Error).Goto(HardwareCommunicationStates.Error);
        builder.In(HardwareCommunicationStates.WaitingForInitialize)
            .On(HardwareCommunicationCommands.Close).Goto(HardwareCommunicationStates.Closing)
            .On(HardwareCommunicationCommands.Initialize).Goto(HardwareCommunicationStates.Processing)
            .On(HardwareCommunicationCommands.Error).Goto(HardwareCommunicationStates.Error);
        builder.In(HardwareCommunicationStates.Processing)
            .On(HardwareCommunicationCommands.Close).Goto(HardwareCommunicationStates.Closing)
            .On(HardwareCommunicationCommands.Error).Goto(HardwareCommunicationStates.Error);
        builder.In(HardwareCommunicationStates.Closing)
            .On(HardwareCommunicationCommands.Next).Goto(HardwareCommunicationStates.Closed)
            .On(HardwareCommunicationCommands.Error).Goto(HardwareCommunicationStates.Error);
        // PerformErrorAsync receives the error type that LogAndFire passes as the event argument.
        builder.In(HardwareCommunicationStates.Error).ExecuteOnEntry<HardwareCommunicationErrorType>(PerformErrorAsync)
            .On(HardwareCommunicationCommands.Reset).Goto(HardwareCommunicationStates.Closed)
            .On(HardwareCommunicationCommands.Close).Goto(HardwareCommunicationStates.Closed)
            .On(HardwareCommunicationCommands.Error).Goto(HardwareCommunicationStates.Error);
        builder.WithInitialState(HardwareCommunicationStates.Closed);

        // The active machine handles events on its own worker. AddExtension registers this object,
        // so the override methods below are called for every transition and handled exception.
        _stateMachine = builder.Build().CreateActiveStateMachine();
        _stateMachine.AddExtension(this);

        // Published once here so subscribers see Closed before the machine is started, which
        // happens in the first StartProcessingAsync.
        _statusSubject.OnNext(HardwareCommunicationStates.Closed);
    }

    public HardwareCommunicationInput Input { get; }

    public HardwareCommunicationState State { get; }

    /// <summary>
    /// On the normal path this moves WaitingForInitialize to Processing, whose entry work sets
    /// IsInitialized.
    /// </summary>
    public async Task InitialisingCompleteAsync()
    {
        var success = await _channelAvailable.WaitAsync(_channelAvailableTimeOut).ConfigureAwait(false);
        if (!success)
        {
            _logger.LogError("Timeout in InitialisingCompleteAsync. Timeout: {Timeout}", _channelAvailableTimeOut);
            await _stateMachine.Fire(HardwareCommunicationCommands.Error).ConfigureAwait(false);
            return;
        }

        try
        {
            _logger.LogTrace("Processing InitialisingCompleteAsync");
            if (State.Current == HardwareCommunicationStates.WaitingForInitialize)
            {
                await _stateMachine.Fire(HardwareCommunicationCommands.Initialize).ConfigureAwait(false);
            }
            else
            {
                // In any other state, such as Opening, only the flag is set. The loop checks this
                // flag before writing, so queued commands are sent even though the machine does
                // not move to Processing.
                State.IsInitialized = true;
                _logger.LogTrace(
                    "Cannot start processing. Current State not equal to WaitingForInitialize. Current State: {CurrentState}",
                    State.Current);
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error initialising complete");
        }
        finally
        {
            _channelAvailable.Release();
            _logger.LogTrace("InitialisingCompleteAsync finished");
        }
    }

    /// <summary>
    /// Only acts in Closed, where Next moves the machine to Opening and PerformOpeningAsync opens
    /// the device; in any other state the call is logged and ignored.
    /// </summary>
    public async Task StartProcessingAsync()
    {
        var success = await _channelAvailable.WaitAsync(_channelAvailableTimeOut).ConfigureAwait(false);
        if (!success)
        {
            _logger.LogError("Timeout in StartProcessingAsync. Timeout: {Timeout}", _channelAvailableTimeOut);
            await _stateMachine.Fire(HardwareCommunicationCommands.Error).ConfigureAwait(false);
            return;
        }

        try
        {
            _logger.LogTrace("Processing StartProcessingAsync");
            if (State.Current == HardwareCommunicationStates.Closed)
            {
                // The machine is not started in the constructor, so the first call here starts it;
                // later calls from Closed only fire Next.
                if (_stateMachine.IsRunning == false)
                {
                    await _stateMachine.Start().ConfigureAwait(false);
                }

                await _stateMachine.Fire(HardwareCommunicationCommands.Next).ConfigureAwait(false);
            }
            else
            {
                _logger.LogTrace(
                    "Cannot start processing. Current State not equal to Closed. Current State: {CurrentState}",
                    State.Current);
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error Starting HardwareCommunication");
        }
        finally
        {
            _channelAvailable.Release();
            _logger.LogTrace("StartProcessingAsync finished");
        }
    }

    public async Task StopProcessingAsync()
    {
        var success = await _channelAvailable.WaitAsync(_channelAvailableTimeOut).ConfigureAwait(false);
        if (!success)
        {
            _logger.LogError("Timeout in StopProcessingAsync. Timeout: {Timeout}", _channelAvailableTimeOut);
            await _stateMachine.Fire(HardwareCommunicationCommands.Error).ConfigureAwait(false);
            return;
        }

        try
        {
            // Close is only defined in these four states. In Closing or Closed the request
            // is logged and nothing is fired.
            if (State.Current is HardwareCommunicationStates.Opening or
                HardwareCommunicationStates.WaitingForInitialize
                or HardwareCommunicationStates.Processing
                or HardwareCommunicationStates.Error)
            {
                _logger.LogInformation("Processing StopProcessingAsync");
                // From Opening, WaitingForInitialize or Processing this leads to Closing, whose
                // work fires Next to Closed on success; from Error it goes directly to Closed.
                await _stateMachine.Fire(HardwareCommunicationCommands.Close).ConfigureAwait(false);
            }
            else
            {
                _logger.LogError("State: {State} is not Opening or WaitingForInitialize or Processing or Error",
                    State.Current);
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error Stopping HardwareCommunication");
        }
        finally
        {
            _channelAvailable.Release();
            _logger.LogTrace("StopProcessingAsync finished");
        }
    }

    /// <summary>
    /// Pulses DTR/RTS to reset the attached hardware. Unlike the other lifecycle methods it throws
    /// once disposed, and it has no catch, so an exception reaches the caller after the semaphore
    /// is released.
    /// </summary>
    public async Task ResetAsync()
    {
        if (_isDisposed)
        {
            throw new ObjectDisposedException(GetType().Name);
        }

        var success = await _channelAvailable.WaitAsync(_channelAvailableTimeOut).ConfigureAwait(false);
        if (!success)
        {
            _logger.LogError("Timeout in ResetAsync. Timeout: {Timeout}", _channelAvailableTimeOut);
            await _stateMachine.Fire(HardwareCommunicationCommands.Error).ConfigureAwait(false);
            return;
        }

        try
        {
            // A reset is only sent to an open handle; otherwise it logs a warning and returns.
            if (_fluentFtdi.IsOpen)
            {
                // In Processing, pending commands are dropped and IsInitialized is cleared, so the
                // loop stops writing until InitialisingCompleteAsync sets the flag again.
                if (State.Current == HardwareCommunicationStates.Processing)
                {
                    // stop sending all pending commands in queue if in Processing State
                    lock (_commandSequences) { _commandSequences.Clear(); }
                    State.IsInitialized = false;
                }

                _logger.LogInformation("Processing Reset. Delay 2.200 ms.");
                // Flow control is switched off first so DTR and RTS can be driven by hand. Purge
                // 1|2 is the D2XX RX plus TX purge. DTR is then held high for 200 ms and dropped
                // for 200 ms before RTS/CTS flow control is restored.
                _fluentFtdi.SetFlowControl(NativeMethods.FT_FLOW_CONTROL.FT_FLOW_NONE, X0, X0)
                    .SetDtr(true)
                    .SetRts(true)
                    .Purge(1 | 2)
                    .Sleep(200)
                    .SetDtr(false)
                    .Sleep(200)
                    .SetFlowControl(NativeMethods.FT_FLOW_CONTROL.FT_FLOW_RTS_CTS, XOn, XOff);
                // The semaphore is held through this delay, so other lifecycle calls wait until
                // the device has had time to come back after the pulse.
                await Task.Delay(2000).ConfigureAwait(false);
            }
            else
            {
                _logger.LogWarning("Could not reset a closed Connection");
            }
        }
        finally
        {
            _channelAvailable.Release();
            _logger.LogTrace("ResetAsync finished");
        }
    }
    
    /// <summary>
    ///     Put a Command in the Queue to be send to the Connection
    /// </summary>
    /// <param name="commandSequence">The commands</param>
    public Task WriteCommandAsync(SerialCommandSequence commandSequence)
    {
        if (State.Current != HardwareCommunicationStates.Processing)
        {
            _logger.LogWarning(
                "Cannot forward a Command to Hardware when not in State Processing Command will be queued. CommandSequence: {@CommandSequence}",
                commandSequence);
        }

        // Commands are queued in any state and the task completes at once. They are only drained
        // while the loop runs and IsInitialized is set, and a reset in Processing, a close or an
        // error discards them.
        lock (_commandSequences) { _commandSequences.Enqueue(commandSequence); }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Entry work for Opening: any earlier handle is closed, then the device is opened by location
    /// id and set up for 6,000,000 baud, 8N1, RTS/CTS, a 4096 byte USB in-transfer size and a
    /// latency of 16.
    /// </summary>
    private async Task PerformOpeningAsync()
    {
        try
        {
            _logger.LogInformation("PerformOpen resetting all previous Connections");
            _fluentFtdi.ResetErrorStatus().CloseIfNeeded(true);
            _logger.LogInformation("PerformOpen with Loc-Id {LocId} started", Input.ConnectionId.LocationId);

            _fluentFtdi.OpenByLocationId(Input.ConnectionId.LocationId)
                .SetFlowControl(NativeMethods.FT_FLOW_CONTROL.FT_FLOW_RTS_CTS, XOn, XOff)
                .SetRts(true)
                .SetTimeouts(5000, 1000)
                .SetBaudRate(6_000_000)
                .SetDataCharacteristics(NativeMethods.FT_DATA_BITS.FT_BITS_8,
                    NativeMethods.FT_STOP_BITS.FT_STOP_BITS_1, NativeMethods.FT_PARITY.FT_PARITY_NONE)
                .InTransferSize(4096)
                .SetLatency(16);

            // With fireNextOnSuccess set, FT_OK after the setup chain fires Next, moving to
            // WaitingForInitialize; any other status fires Error with the mapped type.
            await ActOnLastStatusAsync(_fluentFtdi, nameof(PerformOpeningAsync), true).ConfigureAwait(false);
            // ResetAsync waits on the same semaphore as the caller of StartProcessingAsync and
            // needs the handle to be open, or it only logs a warning.
            await ResetAsync().ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error in PerformOpening with Loc-Id {LocId} ", Input.ConnectionId.LocationId);
            // Any exception from opening or resetting ends in Error with type Undefined.
            await LogAndFire(_fluentFtdi, nameof(PerformOpeningAsync), true,
                HardwareCommunicationErrorType.Undefined).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Entry work for WaitingForInitialize: a fresh token source is created and the loop is started
    /// on a long-running task without awaiting it, so the transition completes while the loop keeps
    /// running.
    /// </summary>
    private async Task PerformInitializingAsync()
    {
        _tokenSource = new CancellationTokenSource();
        Task.Factory.StartNew(() => ProcessCycleAsync(_tokenSource.Token), TaskCreationOptions.LongRunning);
    }

    /// <summary>
    /// Entry work for Processing; the loop reads this flag on every cycle before writing.
    /// </summary>
    private Task PerformProcessingAsync()
    {
        State.IsInitialized = true;
        return Task.CompletedTask;
    }

    private async Task PerformClosingAsync()
    {
        try
        {
            _logger.LogInformation("Closing Connection");
            // The loop is stopped before the queue is cleared and the handle closed, so it is not
            // left reading or writing a closed device.
            await WaitForListenerTaskToStopAsync().ConfigureAwait(false);

            lock (_commandSequences) { _commandSequences.Clear(); }
            _fluentFtdi.PurgeAndClose();

            // FT_OK fires Next, moving Closing to Closed; any other status fires Error.
            await ActOnLastStatusAsync(_fluentFtdi, nameof(PerformClosingAsync), true).ConfigureAwait(false);

            _logger.LogInformation("Connection closed");
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error in PerformClosingAsync");
            // Unlike in PerformOpeningAsync, fireStateMachineOnError is false here, so an
            // exception while closing is only logged and no Error is fired.
            await LogAndFire(_fluentFtdi, nameof(PerformClosingAsync), false,
                HardwareCommunicationErrorType.Undefined).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Runs on every entry into Error with the same teardown as closing, but both fire flags are
    /// false. The status is only logged, so this entry action never fires Next or a second Error.
    /// </summary>
    private async Task PerformErrorAsync(HardwareCommunicationErrorType type)
    {
        try
        {
            await WaitForListenerTaskToStopAsync().ConfigureAwait(false);

            lock (_commandSequences) { _commandSequences.Clear(); }
            _fluentFtdi.PurgeAndClose();
            await ActOnLastStatusAsync(_fluentFtdi, nameof(PerformErrorAsync), false, false).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error in PerformError with Loc-Id {LocId} ", Input.ConnectionId.LocationId);
        }
    }

    /// <summary>
    /// Cancels the loop's token and then polls every 100 ms. There is no time limit: it returns
    /// only after the loop has set _processCycleRunning back to 0, or at once if the loop is not
    /// running.
    /// </summary>
    private async Task WaitForListenerTaskToStopAsync()
    {
        try
        {
            if (_processCycleRunning > 0)
            {
                if (_tokenSource is not null && _tokenSource.Token.CanBeCanceled)
                {
                    _tokenSource.Cancel();
                }

                while (_processCycleRunning > 0)
                {
                    await Task.Delay(100).ConfigureAwait(false);
                }
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Unhandled Error in WaitForListenerTaskToStopAsync");
        }
    }

    /// <summary>
    /// A failure inside a transition action is logged, and Error is fired, so the machine ends in
    /// Error instead of staying in the state it was leaving.
    /// </summary>
    public override async Task HandledTransitionException(IStateMachineInformation<HardwareCommunicationStates, HardwareCommunicationCommands> stateMachine,
        ITransitionDefinition<HardwareCommunicationStates, HardwareCommunicationCommands> transitionDefinition,
        ITransitionContext<HardwareCommunicationStates, HardwareCommunicationCommands> transitionContext,
        Exception exception)
    {
        _logger.LogError(exception, "Error changing Transitions. SourceState: {SourceState}, Transition:{Transition}",
            transitionContext.StateDefinition.Id, transitionContext.EventId.Value);
        await _stateMachine.Fire(HardwareCommunicationCommands.Error).ConfigureAwait(false);

        await base.HandledTransitionException(stateMachine, transitionDefinition, transitionContext,
            exception).ConfigureAwait(false);
    }

    /// <summary>
    /// Guard failures are handled the same way as transition failures: logged and followed by an
    /// Error event.
    /// </summary>
    public override async Task HandledGuardException(IStateMachineInformation<HardwareCommunicationStates, HardwareCommunicationCommands> stateMachine,
        ITransitionDefinition<HardwareCommunicationStates, HardwareCommunicationCommands> transitionDefinition,
        ITransitionContext<HardwareCommunicationStates, HardwareCommunicationCommands> transitionContext,
        Exception exception)
    {
        _logger.LogError(exception, "Error in executing Guard. SourceState: {SourceState}, Transition:{Transition}",
            transitionContext.StateDefinition.Id, transitionContext.EventId.Value);
        await _stateMachine.Fire(HardwareCommunicationCommands.Error).ConfigureAwait(false);

        await base.HandledGuardException(stateMachine, transitionDefinition, transitionContext,
            exception).ConfigureAwait(false);
    }

    /// <summary>
    /// After each transition the target is published to State, and the entry work for the new state
    /// is chosen from State.Current. Error's work runs through ExecuteOnEntry instead, and an
    /// undefined enum value throws.
    /// </summary>
    public override async Task ExecutedTransition(IStateMachineInformation<HardwareCommunicationStates, HardwareCommunicationCommands> stateMachine,
        ITransitionDefinition<HardwareCommunicationStates, HardwareCommunicationCommands> transitionDefinition,
        ITransitionContext<HardwareCommunicationStates, HardwareCommunicationCommands> transitionContext)
    {
        _logger.LogInformation("Executed Transition from {Source} to {Destination} using {Transition}",
            transitionDefinition.Source.Id,
            transitionDefinition.Target.Id, transitionContext.EventId.Value);
        _statusSubject.OnNext(transitionDefinition.Target.Id);

        switch (State.Current)
        {
            case HardwareCommunicationStates.Opening:
                await PerformOpeningAsync().ConfigureAwait(false);
                break;

            case HardwareCommunicationStates.WaitingForInitialize:
                await PerformInitializingAsync().ConfigureAwait(false);
                break;

            case HardwareCommunicationStates.Processing:
                await PerformProcessingAsync().ConfigureAwait(false);
                break;

            case HardwareCommunicationStates.Closing:
                await PerformClosingAsync().ConfigureAwait(false);
                break;

            case HardwareCommunicationStates.Closed:
            case HardwareCommunicationStates.Error:
                break;
            
            default:
                throw new ArgumentOutOfRangeException();
        }

        await base.ExecutedTransition(stateMachine, transitionDefinition,
            transitionContext).ConfigureAwait(false);
    }
    
    /// <summary>
    /// Sets _isDisposed before stopping the loop, so a concurrent ResetAsync throws instead of
    /// touching the device. The loop is stopped before the FTDI wrapper and semaphore are disposed,
    /// and a second call only logs a warning.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        if (_isDisposed)
        {
            _logger.LogWarning("Already Disposed");
            return;
        }

        try
        {
            _isDisposed = true;
            await WaitForListenerTaskToStopAsync().ConfigureAwait(false);
            _hardwareCommunicationDisposable.Dispose();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Unhandled Exception in DisposeAsync()");
        }
    }

    /// <summary>
    /// Maps the wrapper's last status to an action. Example: FT_DEVICE_NOT_FOUND with
    /// fireStateMachineOnError true fires Error with DeviceNotFound, and PerformErrorAsync then
    /// receives that type. The loop uses the defaults, so an FT_OK cycle fires nothing.
    /// </summary>
    private ValueTask ActOnLastStatusAsync(IFluentFtdi fluentFtdi, string methodName,
        bool fireNextOnSuccess = false,
        bool fireStateMachineOnError = true)
    {
        switch (fluentFtdi.LastStatus)
        {
            case Status.FT_OK:
                return fireNextOnSuccess
                    ? new ValueTask(_stateMachine.Fire(HardwareCommunicationCommands.Next))
                    : ValueTask.CompletedTask;

            case Status.FT_INVALID_HANDLE:
            case Status.FT_DEVICE_NOT_FOUND:
            case Status.FT_DEVICE_NOT_OPENED:
                return LogAndFire(fluentFtdi, methodName, fireStateMachineOnError,
                    HardwareCommunicationErrorType.DeviceNotFound);

            case Status.FT_INSUFFICIENT_RESOURCES:
                return LogAndFire(fluentFtdi, methodName, fireStateMachineOnError,
                    HardwareCommunicationErrorType.Resources);

            case Status.FT_INVALID_PARAMETER:
            case Status.FT_INVALID_BAUD_RATE:
            case Status.FT_DEVICE_NOT_OPENED_FOR_ERASE:
            case Status.FT_DEVICE_NOT_OPENED_FOR_WRITE:
            case Status.FT_INVALID_ARGS:
                return LogAndFire(fluentFtdi, methodName, fireStateMachineOnError,
                    HardwareCommunicationErrorType.Configuration);

            case Status.FT_IO_ERROR:
                return LogAndFire(fluentFtdi, methodName, fireStateMachineOnError,
                    HardwareCommunicationErrorType.Io);

            default:
                return LogAndFire(fluentFtdi, methodName, fireStateMachineOnError,
                    HardwareCommunicationErrorType.Undefined);
        }
    }

    /// <summary>
    /// Always logs the status and reason. The ValueTask wraps the Fire task only when firing is
    /// requested.
    /// </summary>
    private ValueTask LogAndFire(IFluentFtdi fluentFtdi, string methodName, bool fireStateMachineOnError,
        HardwareCommunicationErrorType errorType)
    {
        _logger.LogError("Error in {MethodName}. FT-Status: {FTStatus}. Reason: {Reason}, Type:{Type}",
            methodName, fluentFtdi.LastStatus, fluentFtdi.FaultedReason, errorType);

        return fireStateMachineOnError
            ? new ValueTask(_stateMachine.Fire(HardwareCommunicationCommands.Error, errorType))
            : ValueTask.CompletedTask;
    }

    /// <summary>
    /// Each cycle reads, then writes if IsInitialized, then checks IsFaulted. A healthy cycle
    /// sleeps for ProcessCycleWait, checks the status and counts one request. A faulted cycle acts
    /// on the status and leaves the loop, and any exception fires Error with type Undefined and
    /// leaves the loop.
    /// </summary>
    private async Task ProcessCycleAsync(CancellationToken token)
    {
        _logger.LogDebug("Entering Listener-Thread.");
        try
        {
            // Set inside the try so the finally always clears it, even when the loop ends through
            // an exception.
            _processCycleRunning = 1;
            while (!token.IsCancellationRequested)
            {
                try
                {
                    // read
                    await ReadDataAsync(_fluentFtdi).ConfigureAwait(false);

                    // write
                    if (State.IsInitialized)
                    {
                        await WriteAllCommandsAsync(_fluentFtdi).ConfigureAwait(false);
                    }

                    // check if everything went okay
                    if (_fluentFtdi.IsFaulted == false)
                    {
                        // Thread.Sleep blocks the thread running the loop; only healthy cycles
                        // wait, so a fault is acted on at once.
                        Thread.Sleep(Input.ProcessCycleWait);
                        await ActOnLastStatusAsync(_fluentFtdi, nameof(ProcessCycleAsync)).ConfigureAwait(false);
                        _metrics.AddRequest();
                    }
                    else
                    {
                        await ActOnLastStatusAsync(_fluentFtdi, nameof(ProcessCycleAsync)).ConfigureAwait(false);
                        break;
                    }
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Error during processing data from/to connection ");
                    await LogAndFire(_fluentFtdi, nameof(ProcessCycleAsync), true,
                        HardwareCommunicationErrorType.Undefined).ConfigureAwait(false);
                    break;
                }
            }
        }
        catch (OperationCanceledException)
        {
            // ignore
        }
        finally
        {
            _processCycleRunning = 0;
        }

        // After the finally has cleared the flag, so WaitForListenerTaskToStopAsync may already
        // have returned by the time this is logged.
        _logger.LogInformation("listener terminated");
    }

    /// <summary>
    /// Reads exactly as many bytes as the driver reports. Example: 37 available and 37 read gives
    /// AddRx(37), a BytesTransferred message tagged with the connection id, then a ByteArray
    /// message tagged with the location id carrying the 37 bytes. Nothing is posted when no bytes
    /// are available or the wrapper is faulted.
    /// </summary>
    private async Task ReadDataAsync(IFluentFtdi fluent)
    {
        fluent.GetNumberOfBytesAvailable(out var availableBytes);
        if (availableBytes != 0 && !fluent.IsFaulted)
        {
            _logger.LogTrace(" Number of Bytes to read: {NumBytesRead} ", availableBytes);

            try
            {
                byte[] readData = new byte[availableBytes];
                fluent.Read(readData, out var numBytesRead);
                if (!fluent.IsFaulted)
                {
                    if (availableBytes != numBytesRead)
                    {
                        _logger.LogWarning(
                            "Can not receive all Bytes previously marked as available. Bytes available:{NumberOfBytesAvailable}, Bytes received:{NumBytesRead}",
                            availableBytes, numBytesRead);
                    }

                    _metrics.AddRx(numBytesRead);
                    await Input.Handler.AppendToQueueAsync(new BytesTransferredMessage(Input.ConnectionId.Id,
                        numBytesRead, DirectionType.Receive)).ConfigureAwait(false);

                    await Input.Handler.AppendToQueueAsync(new ByteArrayMessage(Input.ConnectionId.LocationId,
                            readData)).ConfigureAwait(
                        false);
                    _messageReceivedSubject.OnNext(true);
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error Reading Data from Connection. IsFaulted:{IsFaulted}, Reason:{Reason}",
                    fluent.IsFaulted, fluent.FaultedReason);
            }
        }
    }

    /// <summary>
    /// Drains the whole queue in one cycle, sending sequences in the order they were queued;
    /// commands queued during the drain are picked up in the same pass.
    /// </summary>
    private async Task WriteAllCommandsAsync(IFluentFtdi fluent)
    {
        if (_commandSequences.Count > 0)
        {
            while (TryDequeueCommand(out var sequence))
            {
                await WriteDataAsync(sequence, fluent).ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// The lock makes each dequeue atomic against WriteCommandAsync and the clears in reset,
    /// closing and error.
    /// </summary>
    private bool TryDequeueCommand([System.Diagnostics.CodeAnalysis.MaybeNullWhen(false)] out SerialCommandSequence sequence)
    {
        lock (_commandSequences)
        {
            return _commandSequences.TryDequeue(out sequence);
        }
    }

    /// <summary>
    /// A sequence is already removed from the queue when it is written, so if a step leaves the
    /// wrapper faulted, its remaining steps are dropped and not retried.
    /// </summary>
    private async Task WriteDataAsync(SerialCommandSequence sequence, IFluentFtdi fluent)
    {
        foreach (var step in sequence.Items)
        {
            var numBytesWritten = SendCommandToFtdi(step.Command, fluent);
            if (fluent.IsFaulted)
            {
                break;
            }

            await Input.Handler.AppendToQueueAsync(new BytesTransferredMessage(Input.ConnectionId.Id,
                numBytesWritten, DirectionType.Send)).ConfigureAwait(false);
            _metrics.AddTx(numBytesWritten);

            // Per-step pause in milliseconds; values of 0 or less skip the delay.
            if (step.WaitAfterCommand > 0)
            {
                await Task.Delay(step.WaitAfterCommand).ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Writes the ASCII form of the command, calling Write again with the unwritten rest until all
    /// bytes are sent, the wrapper is faulted or retries passes MaxWriteRetries. Example: 20 bytes,
    /// with 12 written by the first call and 8 by the second, gives totals of 12 then 20, two calls
    /// and 20 returned.
    /// </summary>
    private uint SendCommandToFtdi(string command, IFluentFtdi fluent)
    {
        _logger.LogInformation("Sending Command : {SerialCommand}",
            command.Replace("\n", String.Empty).Trim());

        // The ASCII encoding turns each non-ASCII character into '?', so the byte count always
        // equals the string length.
        Span<byte> buffer = System.Text.Encoding.ASCII.GetBytes(command);
        var totalBytesToWrite = (uint)System.Text.Encoding.ASCII.GetByteCount(command);

        uint totalBytesWritten = 0;
        uint startOfBytesToWrite = 0;
        uint remainingBytesToWrite = totalBytesToWrite;
        var retries = 0;

        while (remainingBytesToWrite > 0)
        {
            // Each attempt copies only the unsent tail, starting at the count already written.
            byte[] bytesToWrite = buffer.Slice((int) startOfBytesToWrite, (int) remainingBytesToWrite).ToArray();

            fluent.Write(bytesToWrite, out var numBytesWritten);

            // check result
            if (fluent.IsFaulted)
            {
                _logger.LogError("Error writing to Ftdi. LastStatus: {LastStatus}, Reason:{Reason}",
                    fluent.LastStatus, fluent.FaultedReason);
                break;
            }

            totalBytesWritten += numBytesWritten;
            startOfBytesToWrite = totalBytesWritten;
            remainingBytesToWrite = totalBytesToWrite - totalBytesWritten;
            retries++;
            // Compares this call's count with the whole command, so the warning is logged after
            // every call that did not send the full command on its own.
            if (numBytesWritten != totalBytesToWrite)
            {
                // report incomplete write
                _logger.LogWarning(
                    "Fragmented write to Ftdi. Bytes to write: {BytesToWrite}, Bytes written {BytesWritten}",
                    totalBytesToWrite, totalBytesWritten);
            }

            // Checked after every call, including one that sent the last bytes. Once the count
            // passes MaxWriteRetries, ForceFaulted is called and the loop stops.
            if (retries > MaxWriteRetries)
            {
                _logger.LogError(
                    "Fragmented write to Ftdi. Bytes to write: {BytesToWrite}, Bytes written {BytesWritten}, Retry exceeded. Retries : {Retries}",
                    totalBytesToWrite, totalBytesWritten, retries);
                fluent.ForceFaulted("Max Write Reties exceeded");
                break;
            }
        }

        // Can be less than the command length when the wrapper was faulted or the limit was
        // reached.
        return totalBytesWritten;
    }
}
