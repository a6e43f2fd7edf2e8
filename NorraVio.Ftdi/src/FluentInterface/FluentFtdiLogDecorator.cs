/*
 * Wraps another IFluentFtdi, forwards each call to it, then writes a trace log entry naming the
 * call, its arguments and the inner object. It also keeps per-second counters of availability
 * polls, bytes read and bytes written. A reactive timer started in the constructor logs those
 * counters and zeroes them once a second until Dispose. Each chained method returns the decorator
 * itself, so a chain started on it stays logged. The log prefix starts as "unknown" and takes the
 * identifier from whichever Open method last returned.
 */
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Text;
using System.Threading;
using NorraVio.Ftdi.Ftdi;
using Microsoft.Extensions.Logging;

namespace NorraVio.Ftdi.FluentInterface;

public class FluentFtdiLogDecorator : IFluentFtdi
{
    /// <summary>
    /// Subscription to the one-second timer; disposing it stops the counter log lines.
    /// </summary>
    private readonly IDisposable _disposable;
    private readonly IFluentFtdi _inner;
    private readonly ILogger<FluentFtdiLogDecorator> _logger;
    /// <summary>
    /// Counters for the current one-second window: the calls below add to them and the timer sets
    /// them back to zero after each log line.
    /// </summary>
    private uint _numberOfBytesRead;
    private uint _numberOfBytesWritten;
    /// <summary>
    /// Counts GetNumberOfBytesAvailable calls, which the timer line reports as read attempts.
    /// </summary>
    private uint _numberOfReads;
    /// <summary>
    /// Replaced only by the Open methods, so entries logged before any open carry "unknown".
    /// </summary>
    private string _logPrefix = "unknown";

    public FluentFtdiLogDecorator(ILogger<FluentFtdiLogDecorator> logger, IFluentFtdi inner)
    {
        _logger = logger;
        _inner = inner;

        // The timer fires at once and then every second. Each tick logs the current totals and
        // then zeroes them, so three 100-byte reads within one second show up as 300 bytes read on
        // the next line. Select only hosts this side effect, and Subscribe with no handler is what
        // starts the timer.
        _disposable = Observable.Timer(TimeSpan.Zero, TimeSpan.FromSeconds(1))
            .Select(_ =>
            {
                _logger.LogTrace(
                    "{LogPrefix} -> Number of ReadAttempts: {ReadAttempt}/sec, Number of Bytes Read:{BytesRead}, Number of Bytes Written {BytesWritten} ",
                    _logPrefix, _numberOfReads, _numberOfBytesRead, _numberOfBytesWritten);

                // The reset comes after the log call, so each line covers only the interval since
                // the previous tick.
                Interlocked.Exchange(ref _numberOfReads, 0);
                Interlocked.Exchange(ref _numberOfBytesRead, 0);
                Interlocked.Exchange(ref _numberOfBytesWritten, 0);

                return 0;
            })
            .Subscribe();
    }

    public bool IsOpen => _inner.IsOpen;

    public void Close()
    {
        // The inner call runs first; if it throws, no log entry is written and no counter changes,
        // and the same holds for every forwarding method below.
        _inner.Close();
        _logger.LogTrace("{LogPrefix} -> Close called. FluentFtdiState: {@FluentFtdiState}", _logPrefix, _inner);
    }

    public void PurgeAndClose()
    {
        _inner.PurgeAndClose();
        _logger.LogTrace("{LogPrefix} -> PurgeAndClose called. FluentFtdiState: {@FluentFtdiState}", _logPrefix, _inner);
    }

    public IFluentFtdi ResetDevice()
    {
        _inner.ResetDevice();
        _logger.LogTrace("{LogPrefix} -> ResetDevice called. FluentFtdiState: {@FluentFtdiState}", _logPrefix, _inner);
        // Returns this, not the inner result, so later chained calls also pass through the
        // decorator and get logged.
        return this;
    }

    public IFluentFtdi CheckReceiveBuffer()
    {
        _inner.CheckReceiveBuffer();
        _logger.LogTrace("{LogPrefix} -> CheckReceiveBuffer called. FluentFtdiState: {@FluentFtdiState}", _logPrefix,
            _inner);
        return this;
    }

    public IFluentFtdi Read(byte[] readBuffer, uint numberOfBytesToRead, out uint numberOfBytesRead)
    {
        _inner.Read(readBuffer, numberOfBytesToRead, out numberOfBytesRead);
        // Adds the count the inner read reported, not the count requested: asking for 64 and
        // receiving 10 adds 10.
        _numberOfBytesRead += numberOfBytesRead;
        // The whole readBuffer array is decoded as UTF-8 for the log, independent of
        // numberOfBytesRead.
        _logger.LogTrace(
            "{LogPrefix} -> Read called. FluentFtdiState: {@FluentFtdiState}, Buffer: {@Buffer}, NumberOfBytesRead:{@NumberOfBytesRead}",
            _logPrefix, _inner, Encoding.UTF8.GetString(readBuffer), numberOfBytesRead);

        return this;
    }

    public IFluentFtdi Write(byte[] writeBuffer)
    {
        _inner.Write(writeBuffer);
        // This overload gives back no count, so the full array length is tallied. The out overload
        // below adds the reported count instead, so a 10-byte buffer with 6 reported adds 10 here
        // but 6 there.
        _numberOfBytesWritten += (uint)writeBuffer.Length;
        _logger.LogTrace("{LogPrefix} -> Write called. FluentFtdiState: {@FluentFtdiState}, Buffer: {@Buffer}",
            _logPrefix, _inner,
            Encoding.UTF8.GetString(writeBuffer));

        return this;
    }

    public IFluentFtdi Write(byte[] writeBuffer, out uint numberOfBytesWritten)
    {
        _inner.Write(writeBuffer, out numberOfBytesWritten);
        _numberOfBytesWritten += numberOfBytesWritten;
        _logger.LogTrace(
            "{LogPrefix} -> Write called. FluentFtdiState: {@FluentFtdiState}, Buffer: {@Buffer}, NumberOfBytesWritten:{@NumberOfBytesWritten}",
            _logPrefix, _inner, Encoding.UTF8.GetString(writeBuffer), numberOfBytesWritten);

        return this;
    }

    public IFluentFtdi WaitForAcknowledge()
    {
        _inner.WaitForAcknowledge();
        _logger.LogTrace("{LogPrefix} -> WaitForAcknowledge called. FluentFtdiState: {@FluentFtdiState}", _logPrefix,
            _inner);
        return this;
    }

    public IFluentFtdi SetFlowControl(ushort flowControl, byte xon, byte xoff)
    {
        _inner.SetFlowControl(flowControl, xon, xoff);
        _logger.LogTrace(
            "{LogPrefix} -> SetFlowControl called. FluentFtdiState: {@FluentFtdiState}, FlowControl:{Flowcontrol}, Xon:{Xon}, XOff:{XOff}",
            _logPrefix, _inner, flowControl, xon, xoff);
        return this;
    }

    public IFluentFtdi SetRts(bool enable)
    {
        _inner.SetRts(enable);
        _logger.LogTrace("{LogPrefix} -> SetRts called. FluentFtdiState: {@FluentFtdiState}, enable:{Enable}",
            _logPrefix, _inner, enable);

        return this;
    }

    public IFluentFtdi SetBaudRate(uint baudRate)
    {
        _inner.SetBaudRate(baudRate);

        _logger.LogTrace(
            "{LogPrefix} -> SetBaudRate called. FluentFtdiState: {@FluentFtdiState}, baudRate:{BaudRate}",
            _logPrefix, _inner, baudRate);

        return this;
    }

    public IFluentFtdi SetDataCharacteristics(byte dataBits, byte stopBits, byte parity)
    {
        _inner.SetDataCharacteristics(dataBits, stopBits, parity);

        _logger.LogTrace(
            "{LogPrefix} -> SetDataCharacteristics called. FluentFtdiState: {@FluentFtdiState}, dataBits:{DataBits}, stopBits:{StopBits}, parity:{Parity}",
            _logPrefix, _inner, dataBits, stopBits, parity);

        return this;
    }

    public IFluentFtdi InTransferSize(uint inTransferSize)
    {
        _inner.InTransferSize(inTransferSize);

        _logger.LogTrace(
            "{LogPrefix} -> InTransferSize called. FluentFtdiState: {@FluentFtdiState}, inTransferSize:{InTransferSize}",
            _logPrefix, _inner, inTransferSize);

        return this;
    }

    public IFluentFtdi SetLatency(byte latency)
    {
        _inner.SetLatency(latency);

        _logger.LogTrace(
            "{LogPrefix} -> SetLatency called. FluentFtdiState: {@FluentFtdiState}, latency:{Latency}",
            _logPrefix, _inner, latency);

        return this;
    }

    public IFluentFtdi SetTimeouts(uint readTimeout, uint writeTimeout)
    {
        _inner.SetTimeouts(readTimeout, writeTimeout);

        _logger.LogTrace(
            "{LogPrefix} -> SetTimeouts called. FluentFtdiState: {@FluentFtdiState}, readTimeout:{ReadTimeout}, writeTimeout:{WriteTimeout}",
            _logPrefix, _inner, readTimeout, writeTimeout);

        return this;
    }

    public IFluentFtdi SetDtr(bool enable)
    {
        _inner.SetDtr(enable);

        _logger.LogTrace("{LogPrefix} -> SetDtr called. FluentFtdiState: {@FluentFtdiState}, enable:{Enable}",
            _logPrefix, _inner, enable);

        return this;
    }

    public IFluentFtdi Purge(uint mask)
    {
        _inner.Purge(mask);
        _logger.LogTrace("{LogPrefix} -> Purge called. FluentFtdiState: {@FluentFtdiState}, mask:{Mask}",
            _logPrefix, _inner, mask);

        return this;
    }

    public IFluentFtdi OpenBySerialNumber(string serialNumber)
    {
        _inner.OpenBySerialNumber(serialNumber);
        // The prefix changes only after the inner open returns, so this entry and every later one
        // carry the new identifier.
        _logPrefix = $"SerialNumber({serialNumber})";
        _logger.LogTrace(
            "{LogPrefix} -> OpenBySerialNumber called. FluentFtdiState: {@FluentFtdiState}, serialNumber:{SerialNumber}",
            _logPrefix, _inner, serialNumber);

        return this;
    }

    public IFluentFtdi OpenByIndex(uint index)
    {
        _inner.OpenByIndex(index);
        // OpenByIndex(2), for example, makes the prefix Index(2).
        _logPrefix = $"Index({index})";
        _logger.LogTrace("{LogPrefix} -> OpenByIndex called. FluentFtdiState: {@FluentFtdiState}, index:{Index}",
            _logPrefix, _inner, index);

        return this;
    }

    public IFluentFtdi OpenByLocationId(uint location)
    {
        _inner.OpenByLocationId(location);
        _logPrefix = $"LocId({location})";
        _logger.LogTrace(
            "{LogPrefix} -> OpenByLocationId called. FluentFtdiState: {@FluentFtdiState}, location:{Location}",
            _logPrefix, _inner, location);

        return this;
    }

    public IFluentFtdi CloseIfNeeded(bool resetErrorStatus = false)
    {
        _inner.CloseIfNeeded(resetErrorStatus);
        _logger.LogTrace(
            "{LogPrefix} -> CloseIfNeeded called. FluentFtdiState: {@FluentFtdiState}, resetErrorStatus:{ResetErrorStatus}",
            _logPrefix, _inner, resetErrorStatus);

        return this;
    }

    public IFluentFtdi GetNumberOfBytesAvailable(out uint bytesAvailable)
    {
        _inner.GetNumberOfBytesAvailable(out bytesAvailable);
        // Every poll counts as a read attempt, even one that finds no bytes.
        Interlocked.Increment(ref _numberOfReads);
        // Empty polls are not logged, so a tight polling loop adds entries only when data is
        // waiting.
        if (bytesAvailable > 0)
        {
            _logger.LogTrace(
                "{LogPrefix} -> GetNumberOfBytesAvailable called. FluentFtdiState: {@FluentFtdiState}, bytesAvailable:{BytesAvailable}",
                _logPrefix, _inner, bytesAvailable);
        }

        return this;
    }

    public IFluentFtdi GetNumberOfDevices(out uint devicesAvailable)
    {
        _inner.GetNumberOfDevices(out devicesAvailable);
        _logger.LogTrace(
            "{LogPrefix} -> GetNumberOfDevices called. FluentFtdiState: {@FluentFtdiState}, devicesAvailable:{DevicesAvailable}",
            _logPrefix, _inner, devicesAvailable);

        return this;
    }

    public IFluentFtdi GetDeviceList(out List<FT_DEVICE_INFO_NODE> devices)
    {
        _inner.GetDeviceList(out devices);
        _logger.LogTrace(
            "{LogPrefix} -> GetDeviceList called. FluentFtdiState: {@FluentFtdiState}, devices:{@Devices}",
            _logPrefix, _inner, devices);

        return this;
    }

    public IFluentFtdi SetResetPipeRetryCount(uint resetPipeRetryCount)
    {
        _inner.SetResetPipeRetryCount(resetPipeRetryCount);
        _logger.LogTrace(
            "{LogPrefix} -> SetResetPipeRetryCount called. FluentFtdiState: {@FluentFtdiState}, resetPipeRetryCount:{ResetPipeRetryCount}",
            _logPrefix, _inner, resetPipeRetryCount);

        return this;
    }

    public IFluentFtdi Sleep(int millisecondsToSleep)
    {
        _inner.Sleep(millisecondsToSleep);
        _logger.LogTrace(
            "{LogPrefix} -> Sleep called. FluentFtdiState: {@FluentFtdiState}, millisecondsToSleep:{MillisecondsToSleep}",
            _logPrefix, _inner, millisecondsToSleep);

        return this;
    }

    public IFluentFtdi PrintFtdiLibraryVersion()
    {
        _inner.PrintFtdiLibraryVersion();
        _logger.LogTrace(
            "{LogPrefix} -> PrintFtdiLibraryVersion called. FluentFtdiState: {@FluentFtdiState}", _logPrefix, _inner);

        return this;
    }

    public IFluentFtdi SetEventNotification(uint eventMask, EventWaitHandle eventHandle)
    {
        _inner.SetEventNotification(eventMask, eventHandle);
        // Unlike the other setters, this entry logs neither the event mask nor the handle.
        _logger.LogTrace(
            "{LogPrefix} -> SetEventNotification called. FluentFtdiState: {@FluentFtdiState}", _logPrefix, _inner);

        return this;
    }

    public void Dispose()
    {
        _logger.LogTrace("Disposing");
        // The timer subscription is disposed before the inner device, which stops further ticks
        // before the inner object is released.
        _disposable.Dispose();
        _inner.Dispose();
        _logger.LogTrace("Disposed");
    }
}
