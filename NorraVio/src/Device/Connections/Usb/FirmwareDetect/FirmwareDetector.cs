/*
 * Runs firmware detection for one USB connection as an active state machine and reports whether
 * the device's firmware matches the repository's. StartAsync starts the machine and fires Start.
 * Entering Started creates a hardware communication and watches its state, and once that waits for
 * initialisation a background loop resets the device and requests hardware info. A version passed
 * to FirmwareVersionDetectedAsync, or an empty one when the loop ends without one, fires Detect. A
 * later Closed fires Finish, whose entry publishes the comparison on ValidFirmwareFound; declined
 * or throwing transitions and hardware errors lead to Error, which stops the communication.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Appccelerate.StateMachine;
using Appccelerate.StateMachine.AsyncMachine;
using NorraVio.Device.Connections.Usb.FirmwareUpdate;
using NorraVio.Device.Connections.Usb.HardwareCommunication;
using NorraVio.Infrastructure;
using NorraVio.Tools;
using Microsoft.Extensions.Logging;

namespace NorraVio.Device.Connections.Usb.FirmwareDetect;

public sealed class FirmwareDetector : IFirmwareDetector, IAsyncDisposable
{
    private readonly ILogger<FirmwareDetector> _logger;
    private readonly IFactory<HardwareCommunicationInput, IHardwareCommunication> _hardwareCommunicationFactory;
    private readonly IFirmwareRepository _firmwareRepository;
    private readonly FirmwareDetectInput _input;

    private readonly AsyncActiveStateMachine<FirmwareDetectStates, FirmwareDetectCommands> _stateMachine;
    private readonly FirmwareDetectState _state;
    /// <summary>
    /// One slot, so concurrent calls to StopHardwareCommunicationAsync run one after another and
    /// cannot stop or dispose the same communication twice at once.
    /// </summary>
    private readonly SemaphoreSlim _isAvailable = new(1, 1);
    /// <summary>
    /// Receives the true or false result of each entry into Finished; exposed to callers as
    /// State.ValidFirmwareFound.
    /// </summary>
    private readonly Subject<bool> _validFirmwareFoundSubject = new();

    /// <summary>
    /// Gets each new state after a completed transition and is handed to the state's base, which
    /// backs State.Current and its change stream.
    /// </summary>
    private readonly Subject<FirmwareDetectStates> _stateSubject = new();
    /// <summary>
    /// Owns the logger scope, semaphore, both subjects and the state; all are disposed together in
    /// DisposeAsync.
    /// </summary>
    private readonly CompositeDisposable _firmwareDetectorDisposable = new();

    /// <summary>
    /// The communication, its subscriptions and the loop's token source below are replaced on each
    /// entry into Started.
    /// </summary>
    private IHardwareCommunication? _hardwareCommunication;
    private CompositeDisposable? _hardwareDisposable;

    private CancellationTokenSource? _tokenSource;

    private bool _isDisposed;

    public FirmwareDetector(
        ILogger<FirmwareDetector> logger,
        IFactory<HardwareCommunicationInput, IHardwareCommunication> hardwareCommunicationFactory,
        IFirmwareRepository firmwareRepository,
        FirmwareDetectInput input)
    {
        _logger = logger;
        _logger.BeginScope("Detection")
            .DisposeWith(_firmwareDetectorDisposable);
        _isAvailable.DisposeWith(_firmwareDetectorDisposable);
        _validFirmwareFoundSubject.DisposeWith(_firmwareDetectorDisposable);
        _stateSubject.DisposeWith(_firmwareDetectorDisposable);

        _hardwareCommunicationFactory = hardwareCommunicationFactory;
        _firmwareRepository = firmwareRepository;
        _input = input;
        _state = new FirmwareDetectState(
            string.Empty,
            _validFirmwareFoundSubject,
            _stateSubject);

        _state.DisposeWith(_firmwareDetectorDisposable);

        var builder =
            new StateMachineDefinitionBuilder<FirmwareDetectStates, FirmwareDetectCommands>();
        // Idle accepts Detect and stays, so a version reported with no Start queued (after Reset
        // or Abort) is dropped, not declined into Error. One reported right after StartAsync is
        // queued behind Start and handled in Started.
        builder
            .In(FirmwareDetectStates.Idle)
            .On(FirmwareDetectCommands.Error).Goto(FirmwareDetectStates.Error)
            .On(FirmwareDetectCommands.Start).Goto(FirmwareDetectStates.Started)
            .On(FirmwareDetectCommands.Finish).Goto(FirmwareDetectStates.Finished)
            .On(FirmwareDetectCommands.Detect).Goto(FirmwareDetectStates.Idle);

        builder
            .In(FirmwareDetectStates.Started)
            .ExecuteOnEntry(PerformConnectAsync)
            .On(FirmwareDetectCommands.Abort).Goto(FirmwareDetectStates.Idle)
            .On(FirmwareDetectCommands.Error).Goto(FirmwareDetectStates.Error)
            .On(FirmwareDetectCommands.Detect).Goto(FirmwareDetectStates.Detected)
            .On(FirmwareDetectCommands.Finish).Goto(FirmwareDetectStates.Finished);

        builder
            .In(FirmwareDetectStates.Detected)
            .ExecuteOnEntry<string>(PerformDetectedAsync)
            .On(FirmwareDetectCommands.Reset).Goto(FirmwareDetectStates.Idle)
            .On(FirmwareDetectCommands.Finish).Goto(FirmwareDetectStates.Finished)
            .On(FirmwareDetectCommands.Detect).Goto(FirmwareDetectStates.Detected)
            .On(FirmwareDetectCommands.Error).Goto(FirmwareDetectStates.Error);

        builder
            .In(FirmwareDetectStates.Finished)
            .ExecuteOnEntry(PerformFinishedAsync)
            .On(FirmwareDetectCommands.Reset).Goto(FirmwareDetectStates.Idle)
            .On(FirmwareDetectCommands.Abort).Goto(FirmwareDetectStates.Idle)
            .On(FirmwareDetectCommands.Error).Goto(FirmwareDetectStates.Error);

        builder
            .In(FirmwareDetectStates.Error)
            .ExecuteOnEntry(PerformErrorAsync)
            .On(FirmwareDetectCommands.Reset).Goto(FirmwareDetectStates.Idle)
            .On(FirmwareDetectCommands.Error).Goto(FirmwareDetectStates.Error);
            
        builder.WithInitialState(FirmwareDetectStates.Idle);

        _stateMachine = builder.Build().CreateActiveStateMachine();

        // Error is accepted in every state, so the Error fired here and on decline is never itself
        // declined; the flag stops firing into a machine being torn down.
        _stateMachine.TransitionExceptionThrown += (_, args) =>
        {
            _logger.LogError(args.Exception,
                " Transition Exception. State:{State}, Transition:{Transition}", args.StateId, args.EventId);
            if (!_isDisposed)
            {
                _stateMachine.Fire(FirmwareDetectCommands.Error);
            }
        };
        _stateMachine.TransitionBegin += (_, args) =>
        {
            _logger.LogTrace("Beginning Transition. State:{State}, Transition:{Transition}",
                args.StateId, args.EventId);
        };
        // After disposal the subjects are disposed, so publishing is skipped rather than sent to a
        // disposed subject.
        _stateMachine.TransitionCompleted += (_, args) =>
        {
            if (!_isDisposed)
            {
                _stateSubject.OnNext(args.NewStateId);
            }

            _logger.LogTrace(
                " Transition Completed. State:{State}, Transition:{Transition}, New State:{NewState}",
                args.StateId, args.EventId, args.NewStateId);
        };
        _stateMachine.TransitionDeclined += (_, args) =>
        {
            _logger.LogError("Transition Declined. State:{State}, Transition:{Transition}",
                args.StateId, args.EventId);

            if (!_isDisposed)
            {
                _stateMachine.Fire(FirmwareDetectCommands.Error);
            }
        };
    }

    public FirmwareDetectInput Input => _input;
    public FirmwareDetectState State => _state;

    public async Task StartAsync()
    {
        if (_isDisposed)
        {
            _logger.LogError("Cannot execute {MethodName} on a disposed Object", nameof(StartAsync));
            return;
        }

        // The machine is started only on the first call; later calls only fire Start, which only
        // Idle accepts, so calling this in any other state is declined and leads to Error.
        if (!_stateMachine.IsRunning)
        {
            await _stateMachine.Start().ConfigureAwait(false);
        }

        await _stateMachine.Fire(FirmwareDetectCommands.Start).ConfigureAwait(false);
    }

    /// <summary>
    /// Abort is only accepted in Started and Finished; elsewhere it is declined and leads to Error.
    /// Cancelling after Abort is queued ends the detect loop, which stops processing, and its empty
    /// Detect then reaches Idle.
    /// </summary>
    public async Task StopAsync()
    {
        if (_isDisposed)
        {
            _logger.LogError("Cannot execute {MethodName} on a disposed Object", nameof(StopAsync));
            return;
        }

        await _stateMachine.Fire(FirmwareDetectCommands.Abort).ConfigureAwait(false);
        _tokenSource?.Cancel();
    }

    public async Task FirmwareVersionDetectedAsync(string version)
    {
        // A null version is rejected here too; empty versions are reserved for the loop's own
        // no-result Detect.
        if (string.IsNullOrEmpty(version))
        {
            throw new ArgumentException("Version must not be empty string");
        }

        // Checks the last completed state, not events still queued; Detected also accepts Detect
        // in the machine, but this method refuses it.
        if (_state.Current != FirmwareDetectStates.Started && _state.Current != FirmwareDetectStates.Idle)
        {
            throw new InvalidOperationException("State must be Started or Idle");
        }

        if (_isDisposed)
        {
            _logger.LogError("Cannot execute {MethodName} on a disposed Object",
                nameof(FirmwareVersionDetectedAsync));
            return;
        }

        await _stateMachine.Fire(FirmwareDetectCommands.Detect, version).ConfigureAwait(false);
    }

    public async Task ResetAsync()
    {
        if (_isDisposed)
        {
            _logger.LogError("Cannot execute {MethodName} on a disposed Object", nameof(ResetAsync));
            return;
        }

        // Reset leads to Idle, which has no entry action, so the communication is not released
        // here; the next Start's connect disposes what is left.
        if (_state.Current != FirmwareDetectStates.Finished && _state.Current != FirmwareDetectStates.Error)
        {
            throw new InvalidOperationException("State must be Finished or Error");
        }

        await _stateMachine.Fire(FirmwareDetectCommands.Reset).ConfigureAwait(false);
    }

    private async Task PerformConnectAsync()
    {
        // With no firmware to compare against, no hardware is opened; Finished's entry then
        // publishes true.
        if (!_firmwareRepository.IsFirmwareAvailable)
        {
            await _stateMachine.Fire(FirmwareDetectCommands.Finish, string.Empty).ConfigureAwait(false);
            return;
        }

        // A fresh token source and subscription set are created for each connect. Those of an
        // earlier connect (after Reset or Abort) are cancelled and disposed first, with its
        // communication.
        _tokenSource?.Cancel();
        _hardwareDisposable?.Dispose();
        if (_hardwareCommunication != null)
        {
            await _hardwareCommunication.DisposeAsync().ConfigureAwait(false);
        }

        _tokenSource = new CancellationTokenSource();
        _hardwareDisposable = new CompositeDisposable();
        // Like the first detection, a later one starts with no version detected.
        _state.FirmwareDetected = false;
        _state.FirmwareVersion = string.Empty;

        // The communication is built for this detector's connection id and handler.
        var h = await _hardwareCommunicationFactory.CreateAsync(
            new HardwareCommunicationInput(_input.ConnectionId, _input.Handler)).ConfigureAwait(false);
        _hardwareCommunication = h;

        // Concat runs each handler to completion before the next, so initialisation and loop start
        // never overlap for repeated WaitingForInitialize states.
        _hardwareCommunication.State.Changes
            .Where(item => item == HardwareCommunicationStates.WaitingForInitialize)
            .Select(item => Observable.FromAsync(async () =>
            {
                try
                {
                    await _hardwareCommunication.InitialisingCompleteAsync().ConfigureAwait(false);

                    // The loop is not awaited, so this handler returns at once; the lambda reads
                    // the token from the token source current when it runs.
                    Task.Run(() => DetectLoopAsync(_tokenSource.Token));
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Unhandled Exception in Setting InitialisingCompleteAsync");
                }

                return item;
            }))
            .Concat()
            .Subscribe()
            .DisposeWith(_hardwareDisposable);

        // Finish is fired only while a version is known or the machine is in Detected or Started;
        // Finished and Error have no Finish transition, so firing there would be declined and end
        // in Error.
        _hardwareCommunication.State.Changes
            .Where(item => item == HardwareCommunicationStates.Closed)
            .Select(item => Observable.FromAsync(async () =>
            {
                try
                {
                    if (_state.FirmwareDetected || _state.Current == FirmwareDetectStates.Detected ||
                        _state.Current == FirmwareDetectStates.Started)
                    {
                        await _stateMachine.Fire(FirmwareDetectCommands.Finish).ConfigureAwait(false);
                    }
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Unhandled Exception in Fire Finished");
                }

                return item;
            }))
            .Concat()
            .Subscribe()
            .DisposeWith(_hardwareDisposable);

        // A hardware error moves the machine to Error, whose entry stops and disposes this
        // communication.
        _hardwareCommunication.State.Changes
            .Where(item => item == HardwareCommunicationStates.Error)
            .Select(item => Observable.FromAsync(async () =>
            {
                _logger.LogError("HardwareCommunication reported Error. Aborting Detection");
                await _stateMachine.Fire(FirmwareDetectCommands.Error).ConfigureAwait(false);

                return item;
            }))
            .Concat()
            .Subscribe()
            .DisposeWith(_hardwareDisposable);

        // All three subscriptions are attached before processing starts.
        await _hardwareCommunication.StartProcessingAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// On entry to Error the communication is stopped and released; if it is already null, only the
    /// semaphore is taken and given back.
    /// </summary>
    private async Task PerformErrorAsync()
    {
        await StopHardwareCommunicationAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// The loop's no-result Detect gives an empty version, so FirmwareDetected becomes false and
    /// FirmwareVersion empty; a real one such as "2.1" sets true and "2.1". Cancelling ends any
    /// running loop, in either case.
    /// </summary>
    private Task PerformDetectedAsync(string version)
    {
        _state.FirmwareDetected = version != string.Empty;
        _state.FirmwareVersion = version;

        _tokenSource?.Cancel();

        return Task.CompletedTask;
    }

    private Task PerformFinishedAsync()
    {
        // The else branch compares strings exactly: device "2.1" against repository "2.1"
        // publishes true, while an empty detected version publishes false unless the repository's
        // version is also empty.
        if (!_firmwareRepository.IsFirmwareAvailable)
        {
            _validFirmwareFoundSubject.OnNext(true);
        }
        else
        {
            bool b = _state.FirmwareVersion == _firmwareRepository.FirmwareVersion;
            _validFirmwareFoundSubject.OnNext(b);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Stops processing before disposing, and clears the field so later callers and DisposeAsync
    /// skip it; exceptions are logged and the semaphore is always released.
    /// </summary>
    private async Task StopHardwareCommunicationAsync()
    {
        if (_isDisposed)
        {
            _logger.LogError("Cannot execute {MethodName} on a disposed Object", nameof(StopHardwareCommunicationAsync));
            return;
        }

        await _isAvailable.WaitAsync().ConfigureAwait(false);
        try
        {
            if (_hardwareCommunication != null)
            {
                await _hardwareCommunication.StopProcessingAsync().ConfigureAwait(false);
                await _hardwareCommunication.DisposeAsync().ConfigureAwait(false);
                _hardwareCommunication = null;
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Unhandled Error in StopHardwareCommunication");
        }
        finally
        {
            _isAvailable.Release();
        }
    }

    /// <summary>
    /// Up to MaxResetCounter rounds of reset, reset delay, then up to MaxSendHardwareInfoCounter
    /// delayed hardware-info requests; with 3 and 5 that is at most 3 resets and 15 requests. A
    /// counter of zero skips its loop, so with MaxResetCounter 0 the finally runs at once.
    /// </summary>
    private async Task DetectLoopAsync(CancellationToken token)
    {
        try
        {
            if (_hardwareCommunication == null)
            {
                _logger.LogError("HardwareCommunication should not be Null at this point");
                return;
            }

            for (int resetCounter = 0;
                 resetCounter < _input.MaxResetCounter && !token.IsCancellationRequested;
                 resetCounter++)
            {
                // The token is also checked after each awaited call, since Detect can cancel
                // between the loop condition and the reset.
                if (token.IsCancellationRequested)
                {
                    break;
                }

                await _hardwareCommunication.ResetAsync().ConfigureAwait(false);
                // Cancellation during a delay throws TaskCanceledException, which the catch below
                // absorbs so the finally still runs.
                await Task.Delay(_input.MillisecondsDelayReset, token).ConfigureAwait(false);

                for (int sendHardwareInfoCounter = 0;
                     sendHardwareInfoCounter < _input.MaxSendHardwareInfoCounter && !token.IsCancellationRequested;
                     sendHardwareInfoCounter++)
                {
                    await Task.Delay(_input.MillisecondsDelayHardwareInfo, token)
                        .ConfigureAwait(false);
                    if (token.IsCancellationRequested)
                    {
                        break;
                    }

                    await _hardwareCommunication.WriteCommandAsync(SerialCommandSequence.CreatePrintHardwareInfo())
                        .ConfigureAwait(false);
                }
            }
        }
        catch (TaskCanceledException)
        {
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Unhandled Error in StopHardwareCommunication");
        }
        finally
        {
            // If no version arrived (retries exhausted, failure or cancellation), an empty Detect
            // still moves the machine on to Detected; after a stop, Idle takes it and stays.
            if (!_state.FirmwareDetected)
            {
                await _stateMachine.Fire(FirmwareDetectCommands.Detect, string.Empty).ConfigureAwait(false);
            }

            // Processing is stopped after the loop whether a version arrived, retries ran out or
            // an error occurred.
            if (_hardwareCommunication != null)
            {
                await _hardwareCommunication.StopProcessingAsync().ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Idempotent. The flag is set first so that event handlers and public methods stop firing into
    /// the machine, and the detect loop is cancelled. Hardware communication is disposed and the
    /// machine stopped before the detector's own subjects.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        if (_isDisposed)
        {
            return;
        }

        _isDisposed = true;
        _tokenSource?.Cancel();

        if (_hardwareCommunication != null)
        {
            await _hardwareCommunication.DisposeAsync().ConfigureAwait(false);
        }

        if (_stateMachine.IsRunning)
        {
            await _stateMachine.Stop().ConfigureAwait(false);
        }

        // Disposes the logger scope, semaphore, subjects and state in one step, after the machine
        // has stopped, so no transition handler publishes into them.
        _firmwareDetectorDisposable.Dispose();

        // The per-connect subscriptions go last, and both fields are cleared so nothing refers to
        // the released communication.
        _hardwareDisposable?.Dispose();
        _hardwareDisposable = null;
        _hardwareCommunication = null;
    }
}
