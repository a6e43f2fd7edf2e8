/*
 * Finds the firmware version running on a board by opening a hardware channel, decoding what it
 * sends back and waiting for a hardware info reply. DetectInstalledVersionAsync hands a
 * TaskCompletionSource to a background run that subscribes to decoded messages and then loops.
 * Each pass resets the board and requests hardware info several times with a delay between
 * requests, repeated for the configured number of resets. The first reply completes the source
 * with its parsed version; stream or setup errors fault it, and stream completion before any reply
 * yields null. DisposeAsync cancels the loop, waits for it and then disposes the channel.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using NorraVio.Board.Decoders;
using NorraVio.Board.FirmwareUpdate;
using NorraVio.Board.Messages;
using NorraVio.Core.Extensions;
using NorraVio.Hardware.Commands;
using NorraVio.Hardware.Extensions;
using NorraVio.Hardware.HardwareCommunications;
using NorraVio.Hardware.Messages;
using Microsoft.Extensions.Logging;

namespace NorraVio.Board.FirmwareDetect;

public sealed class FirmwareDetector : IFirmwareDetector, IAsyncDisposable
{
    private readonly CompositeDisposable _firmwareDetectorDisposable = new();
    private readonly SemaphoreSlim _isAvailable = new(1, 1);
    private readonly IBoardMessageDecoder _boardMessageDecoder;
    private readonly IFirmwareRepository _firmwareRepository;

    private readonly IHardwareCommunicationFactory _hardwareCommunicationFactory;
    private readonly ILogger<FirmwareDetector> _logger;

    private readonly Subject<bool> _validFirmwareFoundSubject = new();

    private IHardwareCommunication? _hardwareCommunication;
    private CompositeDisposable? _hardwareDisposable;
    private bool _isDisposed;
    private CancellationTokenSource? _loopCancellationToken;
    private Task? _loopTask;

    public FirmwareDetector(ILogger<FirmwareDetector> logger,
        IHardwareCommunicationFactory hardwareCommunicationFactory, IFirmwareRepository firmwareRepository,
        IBoardMessageDecoder boardMessageDecoder, FirmwareDetectInput input)
    {
        _logger = logger;
        _logger.BeginScope("Detection").DisposeWith(_firmwareDetectorDisposable);
        _isAvailable.DisposeWith(_firmwareDetectorDisposable);
        _validFirmwareFoundSubject.DisposeWith(_firmwareDetectorDisposable);

        _hardwareCommunicationFactory = hardwareCommunicationFactory;
        _firmwareRepository = firmwareRepository;
        _boardMessageDecoder = boardMessageDecoder;
        Input = input;
    }

    public FirmwareDetectInput Input { get; }

    public Task<int?> DetectAvailableVersionAsync()
    {
        if (_firmwareRepository.IsFirmwareAvailable)
            return Task.FromResult<int?>(int.Parse(_firmwareRepository.FirmwareVersion));
        return Task.FromResult<int?>(null);
    }

    public async Task<int?> DetectInstalledVersionAsync(TimeSpan timeout)
    {
        try
        {
            var source = new TaskCompletionSource<int?>();
            // The task is kept for DisposeAsync. The run continues after a result or timeout until
            // its counters run out or the detector is disposed.
            _loopTask = DetectInternalAsync(source);
            // WaitAsync throws TimeoutException when no reply arrives in time, and that case is
            // reported separately from other failures.
            return await source.Task.WaitAsync(timeout).ConfigureAwait(false);
        }
        catch (TimeoutException e)
        {
            throw new FirmwareDetectorException("Failed detection in time", e);
        }
        catch (Exception e)
        {
            throw new FirmwareDetectorException("Failed detection", e);
        }
    }

    public async ValueTask DisposeAsync()
    {
        if (_isDisposed)
            return;

        // This is set before cancelling so the loop's finally skips StopAsync; the channel is
        // disposed below instead.
        _isDisposed = true;
        // Cancelling first ends the pending delay, so the await below does not wait out the
        // remaining requests.
        _loopCancellationToken?.Cancel();
        if (_loopTask != null)
            await _loopTask.ConfigureAwait(false);

        // The channel is disposed only after the loop has ended, so no request is written to a
        // disposed channel.
        if (_hardwareCommunication != null) await _hardwareCommunication.DisposeAsync().ConfigureAwait(false);

        _firmwareDetectorDisposable.Dispose();
        _hardwareDisposable?.Dispose();
        _hardwareDisposable = null;
        _hardwareCommunication = null;
    }

    private async Task DetectInternalAsync(TaskCompletionSource<int?> source)
    {
        try
        {
            _hardwareDisposable = new CompositeDisposable();
            var hardwareCommunication = await _hardwareCommunicationFactory
                .CreateAsync(new HardwareCommunicationInput(Input.ChannelTag)).ConfigureAwait(false);
            _hardwareCommunication = hardwareCommunication;

            // The subscription is made before the channel starts and requests go out, so the first
            // reply cannot be missed.
            _hardwareCommunication.Messages
                .OfType<ByteArrayMessage>()
                .Select(i =>
                {
                    try
                    {
                        return
                            _boardMessageDecoder
                                .ConvertToBoardMessage(
                                    i.DataFromHardware.AsSpan(),
                                    Input.ChannelTag);
                    }
                    catch (Exception e)
                    {
                        // A frame that fails to decode is logged and dropped rather than thrown,
                        // because a throw would end the stream.
                        _logger.LogError(e,
                            "Error converting message from hardware communication during firmware detection");
                        return null;
                    }
                })
                .Where(i => i is not null)
                .OfType<HardwareInfoMessage>()
                .Subscribe(i => { source.TrySetResult(int.Parse(i.FirmwareVersion)); },
                    e =>
                    {
                        _logger.LogError(e, "HardwareCommunication Messages reported an error");
                        source.TrySetException(e);
                    }, () => { source.TrySetResult(null); });

            await StartLoopAsync(source).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "HardwareCommunication reported an error. Aborting Detection");
            source.TrySetException(e);
        }
    }

    private async Task StartLoopAsync(TaskCompletionSource<int?> source)
    {
        _loopCancellationToken = new CancellationTokenSource();
        var token = _loopCancellationToken.Token;

        try
        {
            await _hardwareCommunication!.StartAsync().ConfigureAwait(false);
            // With the defaults this means 2 resets, each followed by 5 hardware info requests
            // 1500 ms apart, so at most 10 requests.
            for (var resetCounter = 0; resetCounter < Input.MaxResetCounter; resetCounter++)
            {
                // ResetAsync and WriteCommand take no token, so cancellation is checked between
                // steps; only Task.Delay reacts to it directly.
                if (token.IsCancellationRequested)
                    break;

                await _hardwareCommunication.ResetAsync().ConfigureAwait(false);
                if (token.IsCancellationRequested)
                    break;

                var sendHardwareInfoCounter = 0;
                while (sendHardwareInfoCounter < Input.MaxSendHardwareInfoCounter)
                {
                    if (token.IsCancellationRequested)
                        break;

                    _hardwareCommunication
                        .WriteCommand(SerialCommandSequence.CreatePrintHardwareInfo());

                    sendHardwareInfoCounter++;

                    // Cancellation throws TaskCanceledException here, and the empty catch below
                    // treats it as a normal stop.
                    await Task
                        .Delay(Input.MillisecondsDelayHardwareInfo, token)
                        .ConfigureAwait(false);
                }
            }
        }
        catch (TaskCanceledException)
        {
        }
        catch (Exception e)
        {
            // Any other loop failure faults the pending detection. This is a no-op if a version
            // was already set.
            _logger.LogError(e, "Unhandled Error in StopHardwareCommunication");
            source.TrySetException(e);
        }
        finally
        {
            if (_hardwareCommunication != null && !_isDisposed)
                await _hardwareCommunication
                    .StopAsync()
                    .ConfigureAwait(false);
        }
    }
}
