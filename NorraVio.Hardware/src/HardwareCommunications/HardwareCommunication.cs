/*
 * Drives one FTDI serial channel. StartAsync opens the device by location id and starts a
 * long-running loop, which reads bytes, splits them into messages at each EndOfData byte and
 * publishes them on Messages. While IsInitialized is true, the loop also writes at most one queued
 * command sequence per cycle. Callers enqueue sequences with WriteCommand and await each
 * sequence's TaskCompletionSource. Errors are published as hardware messages rather than thrown.
 * ResetAsync, StopAsync and DisposeAsync all stop the loop through the shared token source before
 * touching the device.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using NorraVio.Core.Extensions;
using NorraVio.Core.Settings;
using NorraVio.Ftdi.Exceptions;
using NorraVio.Ftdi.FluentInterface;
using NorraVio.Hardware.Commands;
using NorraVio.Hardware.Extensions;
using NorraVio.Hardware.Messages;
using Microsoft.Extensions.Logging;

namespace NorraVio.Hardware.HardwareCommunications;

public class HardwareCommunication : IHardwareCommunication, IAsyncDisposable
{
    /// <summary>
    /// Counts consecutive zero-byte writes allowed before SendCommandToFtdi throws; the same value
    /// is also used as a sleep in milliseconds after a partial write.
    /// </summary>
    private const int MaxWriteRetries = 10;
    /// <summary>
    /// Terminator of one incoming message; it is never included in the published payload.
    /// </summary>
    private const char EndOfData = '\x03';

    private readonly CompositeDisposable _hardwareCommunicationDisposable = [];
    /// <summary>
    /// Milliseconds ResetAsync waits for _channelAvailable before throwing TimeoutException.
    /// </summary>
    private readonly int _channelAvailableTimeOut = 5000;

    private readonly HardwareCommunicationInput _input;
    /// <summary>
    /// One-slot semaphore so that only one reset runs at a time; ResetAsync is its only user.
    /// </summary>
    private readonly SemaphoreSlim _channelAvailable = new(1, 1);
    /// <summary>
    /// Shared by WriteCommand callers and the loop thread; each enqueue and dequeue takes a lock on
    /// the queue itself.
    /// </summary>
    private readonly Queue<SerialCommandSequence> _commandSequences = new();
    /// <summary>
    /// Collects bytes of the message being received across ReadData calls, so a message split over
    /// several reads is joined before it is published.
    /// </summary>
    private readonly Queue<byte> _dataQueue = new();
    private readonly ISubject<IHardwareMessage> _messages = new Subject<IHardwareMessage>();
    private readonly ILogger<HardwareCommunication> _logger;

    private readonly IFluentFtdi _fluentFtdi;

    private bool _isDisposed;
    /// <summary>
    /// ReadData never parses past this buffer's length, whatever byte count the driver reports.
    /// </summary>
    private byte[] _readBuffer = new byte[2024];
    private Task? _loopTask;

    /// <summary>
    /// InitializeAsync creates a new one for each loop. Cancelling it ends ProcessCycleAsync, and
    /// WaitForListenerTaskToStopAsync sets it to null once the loop has finished.
    /// </summary>
    private CancellationTokenSource? _tokenSource;

    public HardwareCommunication(ILogger<HardwareCommunication> logger, IFluentFtdi fluentFtdi, HardwareCommunicationInput input)
    {
        _input = input;
        // Each entry carries the channel name and a file-name form of it, so log output can be
        // told apart per channel.
        _logger = new ScopedLogger<HardwareCommunication>(logger, new Dictionary<string, object>
        {
            { "Scope", input.ChannelTag.GenerateChannelName() },
            { "LogFileName", input.ChannelTag.GenerateChannelName().ToSimpleFileName() },
        });
        _fluentFtdi = fluentFtdi;
        // Registers the FTDI wrapper in the composite, so DisposeAsync disposes it along with the
        // connection.
        _fluentFtdi.DisposeWith(_hardwareCommunicationDisposable);
    }

    public int CommandSequenceLength => _commandSequences.Count;
    
    public IObservable<IHardwareMessage> Messages => _messages;

    /// <summary>
    /// Gates writing in the loop: sequences queued while this is false stay queued until
    /// InitializeAsync sets it after starting the loop.
    /// </summary>
    public bool IsInitialized { get; set; }

    public async ValueTask DisposeAsync()
    {
        // A second call only logs a warning.
        if (_isDisposed)
        {
            _logger.LogWarning("Already disposed");
            return;
        }

        try
        {
            _tokenSource?.Cancel();
            // Set before waiting, so StopAsync and DisposeAsync return early from here on.
            _isDisposed = true;

            // The loop is awaited before the FTDI wrapper is disposed, so the loop never calls
            // into a disposed device.
            await WaitForListenerTaskToStopAsync().ConfigureAwait(false);
            _hardwareCommunicationDisposable?.Dispose();
            _channelAvailable.Dispose();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Unhandled Exception in DisposeAsync()");
        }
    }

    public async Task ResetAsync()
    {
        // Throws TimeoutException after 5000 ms if another reset holds the slot. The wait sits
        // outside the try, so the finally never releases a slot that was not taken.
        await WaitForChannelAvailableAsync().ConfigureAwait(false);

        try
        {
            // A closed device is reopened through StopAsync and StartAsync, which also starts a
            // loop; that loop is stopped again below before the lines are toggled.
            if (!_fluentFtdi.IsOpen)
            {
                _logger.LogWarning("Restarting FTDI Connection on reset because is it not open");
                await StopAsync().ConfigureAwait(false);
                await StartAsync().ConfigureAwait(false);
            }

            if (_fluentFtdi.IsOpen)
            {
                IsInitialized = false;
                // Pending sequences fault with "dropped on reset". This first pass keeps the loop
                // from writing them while it is being stopped.
                lock (_commandSequences)
                {
                    while (_commandSequences.TryDequeue(out var dropped))
                    {
                        dropped.TaskCompletionSource.TrySetException(new Exception("Command sequence dropped on reset"));
                    }
                }
                // Both the device reconfiguration and InitializeAsync need the old loop gone;
                // otherwise two loops would share the device, queue and buffers.
                await WaitForListenerTaskToStopAsync().ConfigureAwait(false);
                // Second pass fails any sequence that WriteCommand enqueued while the loop was
                // stopping.
                lock (_commandSequences)
                {
                    while (_commandSequences.TryDequeue(out var dropped))
                    {
                        dropped.TaskCompletionSource.TrySetException(new Exception("Command sequence dropped on reset"));
                    }
                }
                _logger.LogInformation("Resetting channel");

                // Turns flow control off, raises DTR and RTS, and purges both driver buffers. It
                // then holds DTR high for 200 ms, lowers it for 200 ms, and restores the RTS/CTS
                // flow control that Open set.
                _fluentFtdi.SetFlowControl(Ftdi.Ftdi.FT_FLOW_CONTROL.FT_FLOW_NONE, 0, 0)
                    .SetDtr(true)
                    .SetRts(true)
                    .Purge(Ftdi.Ftdi.FT_PURGE.FT_PURGE_RX | Ftdi.Ftdi.FT_PURGE.FT_PURGE_TX)
                    .Sleep(200)
                    .SetDtr(false)
                    .Sleep(200)
                    .SetFlowControl(Ftdi.Ftdi.FT_FLOW_CONTROL.FT_FLOW_RTS_CTS, Ftdi.Ftdi.FT_FLOW_CONTROL.XON, Ftdi.Ftdi.FT_FLOW_CONTROL.XOFF);

                // Starts a fresh loop and sets IsInitialized; the return skips the
                // closed-connection warning.
                await InitializeAsync().ConfigureAwait(false);
                return;
            }

            _logger.LogWarning("Could not reset a closed Connection");
        }
        catch (Exception e)
        {
            // Failures inside the try are logged and published as exception messages, not
            // rethrown.
            HandleException(e, "Failed reset");
        }
        finally
        {
            _channelAvailable.Release();
            _logger.LogTrace("ResetAsync finished");
        }
    }

    public void WriteCommand(SerialCommandSequence commandSequence)
    {
        // Sequences are queued even when not initialized. They are written once the loop runs with
        // IsInitialized set, or faulted if a stop or reset drops the queue.
        if (!IsInitialized)
        {
            _logger.LogWarning(
                "Cannot forward a Command to Hardware when not in State Processing Command will be queued. CommandSequence: {@CommandSequence}",
                commandSequence);
        }

        lock (_commandSequences)
        {
            _commandSequences.Enqueue(commandSequence);
        }
    }

    public async Task StartAsync()
    {
        // Open reports its errors as messages instead of throwing, so InitializeAsync runs either
        // way.
        await Open().ConfigureAwait(false);
        await InitializeAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Errors are reported as messages, not thrown. The queue is dropped and the pending
    /// sequences' tasks fail.
    /// </summary>
    public async Task StopAsync()
    {
        if (_isDisposed)
        {
            return;
        }

        try
        {
            // Cleared first, so the loop takes no new sequence while it is being cancelled.
            IsInitialized = false;
            _logger.LogInformation("Closing Connection");
            // The loop is stopped before the queue is drained and the device closed, so no write
            // is in progress when PurgeAndClose runs.
            await WaitForListenerTaskToStopAsync().ConfigureAwait(false);
            lock (_commandSequences)
            {
                while (_commandSequences.TryDequeue(out var dropped))
                {
                    dropped.TaskCompletionSource.TrySetException(new Exception("Command sequence dropped on stop"));
                }
            }
            _fluentFtdi.PurgeAndClose();
            _logger.LogInformation("Connection closed");
        }
        catch (Exception e)
        {
            HandleException(e, "Error in PerformClosingAsync");
        }
    }

    private async Task WaitForChannelAvailableAsync()
    {
        // WaitAsync with a millisecond timeout returns false on timeout rather than throwing.
        var gotChannel = await _channelAvailable.WaitAsync(_channelAvailableTimeOut).ConfigureAwait(false);
        if (!gotChannel)
        {
            throw new TimeoutException("WaitForChannelAvailable");
        }
    }

    private Task Open()
    {
        try
        {
            _logger.LogDebug("PerformOpen resetting all previous Connections");
            // Closes any handle left from an earlier open before opening again.
            _fluentFtdi.CloseIfNeeded(true);
            _logger.LogDebug("Open with Loc-Id {LocId} started", _input.ChannelTag.LocationId);

            // Configures RTS/CTS flow control with RTS raised, 5000 ms read and 1000 ms write
            // timeouts, 6,000,000 baud, 8 data bits with no parity, a 4096-byte in-transfer size
            // and 16 ms latency.
            _fluentFtdi.OpenByLocationId(_input.ChannelTag.LocationId)
                .SetFlowControl(Ftdi.Ftdi.FT_FLOW_CONTROL.FT_FLOW_RTS_CTS, Ftdi.Ftdi.FT_FLOW_CONTROL.XON, Ftdi.Ftdi.FT_FLOW_CONTROL.XOFF)
                .SetRts(true)
                .SetTimeouts(5000, 1000)
                .SetBaudRate(Ftdi.Ftdi.FT_BAUD_RATE.FT_BAUD_6000000)
                .SetDataCharacteristics(Ftdi.Ftdi.FT_DATA_BITS.FT_BITS_8,
                    0, Ftdi.Ftdi.FT_PARITY.FT_PARITY_NONE)
                .InTransferSize(4096)
                .SetLatency(16);
        }
        catch (Exception e)
        {
            HandleException(e, $"Error in PerformOpening with Loc-Id {_input.ChannelTag.LocationId} ");
        }

        return Task.CompletedTask;
    }

    private Task InitializeAsync()
    {
        _tokenSource = new CancellationTokenSource();
        // LongRunning gives the blocking loop, which uses Thread.Sleep, its own thread instead of
        // tying up a pool thread.
        _loopTask = Task.Factory.StartNew(async () => { await ProcessCycleAsync(_tokenSource.Token).ConfigureAwait(false); }, TaskCreationOptions.LongRunning
        );
        IsInitialized = true;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Cancels the loop and awaits it. An FT_IO_ERROR wrapped in HardwareCommunicationException is
    /// logged at debug level and any other exception as a warning; neither is rethrown, so stop,
    /// reset and dispose carry on.
    /// </summary>
    private async Task WaitForListenerTaskToStopAsync()
    {
        try
        {
            _tokenSource?.Cancel();
            if (_loopTask != null)
            {
                await _loopTask.ConfigureAwait(false);
            }

            _tokenSource = null;
            _loopTask = null;
        }
        catch (HardwareCommunicationException e) when (e.InnerException is FtdiException
                                                       {
                                                           Status: Ftdi.Ftdi.FT_STATUS.FT_IO_ERROR
                                                       })
        {
            //e.g if the connection is in a bad state this error can happen.
            _logger.LogDebug(e, "Expected error on waiting for the listener task to stop");
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "Unhandled Error in WaitForListenerTaskToStopAsync");
        }
    }

    private void HandleException(Exception exception, string message)
    {
        // Subscribers learn of errors that callers never see thrown, through the
        // ExceptionHardwareMessage tagged with the location id.
        _logger.LogWarning(exception, "Error in hardware comminucation. " + message);
        _messages.OnNext(
            new ExceptionHardwareMessage(_input.ChannelTag.LocationId,
                new HardwareCommunicationException(message, exception)));
    }

    private async Task ProcessCycleAsync(CancellationToken token)
    {
        _logger.LogDebug("Entering listener thread");

        try
        {
            // Each cycle reads, then writes at most one sequence. It sleeps ProcessCycleWait ms
            // only when no more bytes are waiting, so a busy receive path cycles without delay.
            while (!token.IsCancellationRequested)
            {
                var moreBytesWaiting = ReadData(_fluentFtdi);
                if (IsInitialized)
                {
                    WriteAllCommands(_fluentFtdi);
                }
                
                if (!moreBytesWaiting)
                {
                    Thread.Sleep(_input.ProcessCycleWait);
                }
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception e)
        {
            // On any other error the loop stops the channel itself. The stop message in the
            // finally is published even if StopAsync throws.
            _logger.LogError(e,
                "Error during processing data from/to connection. Stopping connection. Waiting for restart by heartbeat");
            try
            {
                await StopAsync().ConfigureAwait(false);
            }
            catch (Exception e2)
            {
                _logger.LogError(e2, "Error stopping hardware communication due to an error in background");
            }
            finally
            {
                _messages.OnNext(new StoppedHardwareOnErrorMessage(_input.ChannelTag.LocationId,
                    new HardwareCommunicationException(
                        "Error during processing data from/to connection. Stopping connection", e)));
            }
        }

        _logger.LogDebug("Leaving listener loop for hardware");
    }

    private bool ReadData(IFluentFtdi fluent)
    {
        fluent.GetNumberOfBytesAvailable(out var queueStatus);

        if (queueStatus != 0U)
        {
            try
            {
                // Asks for every available byte; numBytesRead may come back smaller.
                fluent.Read(_readBuffer, queueStatus, out var numBytesRead);

                if (queueStatus != numBytesRead)
                {
                    _logger.LogTrace(
                        "Can not receive all Bytes previously marked as available. Bytes available: {NumberOfBytesAvailable}, Bytes received: {NumBytesRead}. Only 2024 bytes can be read per call.",
                        queueStatus, numBytesRead);
                }

                // Example: 'A', 'B', EndOfData, 'C' publishes the two-byte message "AB" and leaves
                // 'C' queued for the next read. Two adjacent terminators publish a zero-length
                // message.
                for (var i = 0; i < _readBuffer.Length && i < numBytesRead; i++)
                {
                    var character = _readBuffer[i];
                    if (character == EndOfData)
                    {
                        var message = _dataQueue.ToArray();
                        _dataQueue.Clear();
                        // BytesTransferredMessage uses the tag Id, while the payload message that
                        // follows uses the location id.
                        _messages.OnNext(new BytesTransferredMessage(_input.ChannelTag.Id, message.Length,
                            DirectionType.Receive));
                        _messages.OnNext(new ByteArrayMessage(_input.ChannelTag.LocationId, message));
                        continue;
                    }

                    _dataQueue.Enqueue(character);
                }
            }
            catch (Exception e)
            {
                // Read errors are published but do not end the loop; any partial message stays in
                // _dataQueue.
                HandleException(e, "Error Reading Data from Connection.");
            }
        }

        // This second query decides whether the loop skips its idle sleep.
        fluent.GetNumberOfBytesAvailable(out var bytesAvailable);

        return bytesAvailable != 0;
    }

    private void WriteAllCommands(IFluentFtdi fluent)
    {
        // Checking the count without the lock skips locking when the queue is empty; the locked
        // TryDequeue still decides.
        if (_commandSequences.Count == 0)
        {
            return;
        }

        SerialCommandSequence? sequence;
        bool dequeued;
        lock (_commandSequences)
        {
            dequeued = _commandSequences.TryDequeue(out sequence);
        }

        if (dequeued)
        {
            // Only one sequence is written per cycle, so reads run between sequences.
            WriteData(sequence!, fluent);
        }
    }

    private void WriteData(SerialCommandSequence sequence, IFluentFtdi fluent)
    {
        try
        {
            // Items are sent in order. A WaitAfterCommand pause blocks the loop thread, so nothing
            // is read during it.
            foreach (var item in sequence.Items)
            {
                var numBytesTransferred = SendCommandToFtdi(item.Command, fluent);
                _messages.OnNext(
                    new BytesTransferredMessage(_input.ChannelTag.Id, numBytesTransferred, DirectionType.Send));
                if (item.WaitAfterCommand > 0)
                {
                    Thread.Sleep(item.WaitAfterCommand);
                }
            }

            // The task completes only after every item is sent. A failure in any item faults it,
            // and the remaining items are not sent.
            sequence.TaskCompletionSource.SetResult();
        }
        catch (Exception e)
        {
            HandleException(e, "Failed write command to channel");
            sequence.TaskCompletionSource.SetException(new Exception("Failed write command to channel", e));
        }
    }

    private uint SendCommandToFtdi(string command, IFluentFtdi fluent)
    {
        // Logs a shortened form without newlines and with surrounding whitespace and dashes
        // trimmed.
        _logger.LogTrace("Sending Command : {SerialCommand}",
            command.Replace("\n", "").Trim().Trim('-').Trim().SubstringToMax(200));
        var txBytes = BoardEncoding.Encoding.GetBytes(command);
        var bytesToWrite = (uint)BoardEncoding.Encoding.GetByteCount(command);
        uint bytesTransferred = 0U;

        // Any size larger than the internal buffer of the FTDI driver will force
        // the dll to do multiple reads of 4k packet size.  Writing small amounts
        // of data between FT_Write allows the dll to do fewer, larger, transactions.
        // This can slightly improve the through-put.  Any write larger than this value
        // will give poorer performance.

        var offset = 0u;
        var bytesRemaining = bytesToWrite;
        var retryCount = 0;
        uint lastBytesWritten = 0U;

        // Writes at most 10000 bytes per call, starting after the bytes already accepted; for
        // example, 25000 bytes all accepted go out as 10000, 10000 and 5000. A write with any
        // progress resets retryCount.
        while (bytesRemaining > 0U)
        {
            var toWrite = txBytes.AsSpan((int)offset, Math.Min((int)bytesRemaining, 10000)).ToArray();
            fluent.Write(toWrite, out lastBytesWritten);
            bytesTransferred += lastBytesWritten;
            offset = bytesTransferred;
            bytesRemaining = bytesToWrite - bytesTransferred;

            if (lastBytesWritten == 0)
            {
                retryCount++;
            }
            else
            {
                retryCount = 0;
            }

            // Another (less common) possibility is that we are trying
            // to write to the stack just as its pointer is trying to
            // loop round, and we need to wait for it to loop round before
            // we can write.
            if (lastBytesWritten != bytesToWrite)
            {
                // FT_Write not completed
                _logger.LogWarning(
                    "Fragmented write to Ftdi. Bytes to write: {BytesToWrite}, Bytes written {BytesWritten}",
                    bytesToWrite, bytesTransferred);
                // Any single write that does not cover the whole command logs a warning and pauses
                // the loop thread for MaxWriteRetries milliseconds.
                Thread.Sleep(MaxWriteRetries);
            }

            // The 11th consecutive zero-byte write throws, and WriteData then faults the sequence.
            if (retryCount > MaxWriteRetries)
            {
                _logger.LogError(
                    "Fragmented write to Ftdi. Bytes to write: {BytesToWrite}, Bytes written {BytesWritten}, Retry exceeded. Retries : {Retries}",
                    bytesToWrite, bytesTransferred, retryCount);
                throw new Exception("Max Write Retries exceeded");
            }
        }

        return bytesTransferred;
    }
}
