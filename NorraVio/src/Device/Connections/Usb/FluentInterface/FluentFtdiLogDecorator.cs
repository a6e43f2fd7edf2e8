/*
 * Wraps another IFluentFtdi and forwards every interface call to it, then writes a trace log entry
 * that names the call and records its arguments and the wrapped object's state after the call.
 * Each chainable method returns this decorator rather than the inner object, so a fluent chain
 * keeps passing through the logging. Reads, writes and byte-availability polls add to shared
 * counters. A one-second timer started in the constructor logs those counters and then zeroes
 * them, which gives per-second traffic figures. Disposing stops that timer first and then disposes
 * the wrapped object.
 */
using System.Reactive.Linq;
using System.Text;

using NorraVio.Infrastructure.Ftdi;

using Microsoft.Extensions.Logging;

namespace NorraVio.Device.Connections.Usb.FluentInterface;

public class FluentFtdiLogDecorator : IFluentFtdi
{
    private readonly ILogger<FluentFtdiLogDecorator> _logger;
    private readonly IFluentFtdi _inner;
    private readonly IDisposable _disposable;

    /// <summary>
    /// Per-interval tallies: the polling, read and write methods raise them, and the constructor's
    /// timer reports them and then zeroes them.
    /// </summary>
    private uint _numberOfReads = 0;
    private uint _numberOfBytesRead = 0;
    private uint _numberOfBytesWritten = 0;
    /// <summary>
    /// Device label at the start of every log line, including the timer reports. It stays "unknown"
    /// until one of the Open methods returns and replaces it.
    /// </summary>
    private string _logPrefix = "unknown";

    public FluentFtdiLogDecorator(ILogger<FluentFtdiLogDecorator> logger, IFluentFtdi inner)
    {
        _logger = logger;
        _inner = inner;
        // The timer fires at once and then every second, so the first report comes during
        // construction with all counters at zero. Select is used only for its side effect and its
        // 0 result is thrown away. Subscribe with no handlers is what starts the timer. The
        // subscription is kept so that Dispose can stop the reports.
        _disposable = Observable.Timer(TimeSpan.Zero, TimeSpan.FromSeconds(1))
        .Select(_ =>
        {
            _logger.LogTrace("{LogPrefix} -> Number of ReadAttempts: {ReadAttempt}/sec, Number of Bytes Read:{BytesRead}, Number of Bytes Written {BytesWritten} ", _logPrefix, _numberOfReads, _numberOfBytesRead, _numberOfBytesWritten);
            // Zeroing after logging makes each report cover only the interval just ended. For
            // example, three polls within one second log as 3, and the next report starts again
            // from 0.
            Interlocked.Exchange(ref _numberOfReads, 0);
            Interlocked.Exchange(ref _numberOfBytesRead, 0);
            Interlocked.Exchange(ref _numberOfBytesWritten, 0);
            return 0;
        })
        .Subscribe();
    }

    /// <summary>
    /// The state properties pass straight through with no logging, so callers see the wrapped
    /// object's own status.
    /// </summary>
    public bool IsFaulted => _inner.IsFaulted;

    public string FaultedReason => _inner.FaultedReason;

    public bool IsOpen => _inner.IsOpen;

    public FT_STATUS LastStatus => _inner.LastStatus;

    /// <summary>
    /// Every chainable method follows the same order: forward to the inner object, log, then return
    /// this. Because logging comes after the call, the serialized state shows the outcome of the
    /// operation. If the inner call throws, no log entry is written.
    /// </summary>
    public IFluentFtdi ResetErrorStatus()
    {
        _inner.ResetErrorStatus();
        _logger.LogTrace("{LogPrefix} -> ResetErrorStatus called. FluentFtdiState: {@FluentFtdiState}", _logPrefix, _inner);
        return this;
    }

    public void Close()
    {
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
        return this;
    }

    public IFluentFtdi CheckReceiveBuffer()
    {
        _inner.CheckReceiveBuffer();
        _logger.LogTrace("{LogPrefix} -> CheckReceiveBuffer called. FluentFtdiState: {@FluentFtdiState}", _logPrefix, _inner);
        return this;
    }

    public IFluentFtdi Read(byte[] readBuffer)
    {
        _inner.Read(readBuffer);
        // This overload gets no count back from the inner call, so it adds the whole buffer length
        // to the tally. The UTF-8 text logged below also covers the entire buffer.
        _numberOfBytesRead += (uint) readBuffer.Length;
        _logger.LogTrace("{LogPrefix} -> Read called. FluentFtdiState: {@FluentFtdiState}, Buffer: {@Buffer}", _logPrefix, _inner, Encoding.UTF8.GetString(readBuffer));
        return this;
    }

    public IFluentFtdi Read(byte[] readBuffer, out uint numberOfBytesRead)
    {
        _inner.Read(readBuffer, out numberOfBytesRead);
        // Here the inner call reports the real count, so only those bytes are tallied. The logged
        // text still decodes the full buffer, including any bytes past that count.
        _numberOfBytesRead += numberOfBytesRead;
        _logger.LogTrace("{LogPrefix} -> Read called. FluentFtdiState: {@FluentFtdiState}, Buffer: {@Buffer}, NumberOfBytesRead:{@NumberOfBytesRead}", _logPrefix, _inner, Encoding.UTF8.GetString(readBuffer), numberOfBytesRead);
        return this;
    }

    public IFluentFtdi Write(byte[] writeBuffer)
    {
        _inner.Write(writeBuffer);
        // The full buffer length is counted as written, because this overload returns no count.
        _numberOfBytesWritten += (uint) writeBuffer.Length;
        _logger.LogTrace("{LogPrefix} -> Write called. FluentFtdiState: {@FluentFtdiState}, Buffer: {@Buffer}", _logPrefix, _inner, Encoding.UTF8.GetString(writeBuffer));
        return this;
    }

    public IFluentFtdi Write(byte[] writeBuffer, out uint numberOfBytesWritten)
    {
        _inner.Write(writeBuffer, out numberOfBytesWritten);
        // Only the count reported by the inner call is added, which can be less than the buffer
        // length.
        _numberOfBytesWritten += numberOfBytesWritten;
        _logger.LogTrace("{LogPrefix} -> Write called. FluentFtdiState: {@FluentFtdiState}, Buffer: {@Buffer}, NumberOfBytesWritten:{@NumberOfBytesWritten}", _logPrefix, _inner, Encoding.UTF8.GetString(writeBuffer), numberOfBytesWritten);
        return this;
    }

    public IFluentFtdi WaitForAcknowledge()
    {
        _inner.WaitForAcknowledge();
        _logger.LogTrace("{LogPrefix} -> WaitForAcknowledge called. FluentFtdiState: {@FluentFtdiState}", _logPrefix, _inner);
        return this;
    }

    public IFluentFtdi SetFlowControl(ushort flowControl, byte xon, byte xoff)
    {
        _inner.SetFlowControl(flowControl, xon, xoff);
        _logger.LogTrace("{LogPrefix} -> SetFlowControl called. FluentFtdiState: {@FluentFtdiState}, FlowControl:{Flowcontrol}, Xon:{Xon}, XOff:{XOff}", _logPrefix, _inner, flowControl, xon, xoff);
        return this;
    }

    public IFluentFtdi SetRts(bool enable)
    {
        _inner.SetRts(enable);
        _logger.LogTrace("{LogPrefix} -> SetRts called. FluentFtdiState: {@FluentFtdiState}, enable:{Enable}", _logPrefix, _inner, enable);
        return this;
    }

    public IFluentFtdi SetBaudRate(uint baudRate)
    {
        _inner.SetBaudRate(baudRate);
        _logger.LogTrace("{LogPrefix} -> SetBaudRate called. FluentFtdiState: {@FluentFtdiState}, baudRate:{BaudRate}", _logPrefix, _inner, baudRate);
        return this;
    }

    public IFluentFtdi SetDataCharacteristics(byte dataBits, byte stopBits, byte parity)
    {
        _inner.SetDataCharacteristics(dataBits, stopBits, parity);
        _logger.LogTrace("{LogPrefix} -> SetDataCharacteristics called. FluentFtdiState: {@FluentFtdiState}, dataBits:{DataBits}, stopBits:{StopBits}, parity:{Parity}", _logPrefix, _inner, dataBits, stopBits, parity);
        return this;
    }

    public IFluentFtdi InTransferSize(uint inTransferSize)
    {
        _inner.InTransferSize(inTransferSize);
        _logger.LogTrace("{LogPrefix} -> InTransferSize called. FluentFtdiState: {@FluentFtdiState}, inTransferSize:{InTransferSize}", _logPrefix, _inner, inTransferSize);
        return this;
    }

    public IFluentFtdi SetLatency(byte latency)
    {
        _inner.SetLatency(latency);
        _logger.LogTrace("{LogPrefix} -> SetLatency called. FluentFtdiState: {@FluentFtdiState}, latency:{Latency}", _logPrefix, _inner, latency);
        return this;
    }

    public IFluentFtdi SetTimeouts(uint readTimeout, uint writeTimeout)
    {
        _inner.SetTimeouts(readTimeout, writeTimeout);
        _logger.LogTrace("{LogPrefix} -> SetTimeouts called. FluentFtdiState: {@FluentFtdiState}, readTimeout:{ReadTimeout}, writeTimeout:{WriteTimeout}", _logPrefix, _inner, readTimeout, writeTimeout);
        return this;
    }

    public IFluentFtdi SetDtr(bool enable)
    {
        _inner.SetDtr(enable);
        _logger.LogTrace("{LogPrefix} -> SetDtr called. FluentFtdiState: {@FluentFtdiState}, enable:{Enable}", _logPrefix, _inner, enable);
        return this;
    }

    public IFluentFtdi Purge(uint mask)
    {
        _inner.Purge(mask);
        _logger.LogTrace("{LogPrefix} -> Purge called. FluentFtdiState: {@FluentFtdiState}, mask:{Mask}", _logPrefix, _inner, mask);
        return this;
    }

    public IFluentFtdi ForceFaulted(string message = "User aborted")
    {
        _inner.ForceFaulted(message);
        _logger.LogTrace("{LogPrefix} -> ForceFaulted called. FluentFtdiState: {@FluentFtdiState}, message:{Message}", _logPrefix, _inner, message);
        return this;
    }

    public IFluentFtdi OpenBySerialNumber(string serialNumber)
    {
        _inner.OpenBySerialNumber(serialNumber);
        // The prefix is set only after the inner open returns, so a throwing open leaves the
        // previous label in place. The log entry below already carries the new label.
        _logPrefix = $"SerialNumber({serialNumber})";
        _logger.LogTrace("{LogPrefix} -> OpenBySerialNumber called. FluentFtdiState: {@FluentFtdiState}, serialNumber:{SerialNumber}", _logPrefix, _inner, serialNumber);
        return this;
    }

    public IFluentFtdi OpenByIndex(uint index)
    {
        _inner.OpenByIndex(index);
        // For example, OpenByIndex(2) labels all later lines and timer reports with "Index(2)".
        _logPrefix = $"Index({index})";
        _logger.LogTrace("{LogPrefix} -> OpenByIndex called. FluentFtdiState: {@FluentFtdiState}, index:{Index}", _logPrefix, _inner, index);
        return this;
    }

    public IFluentFtdi OpenByLocationId(uint location)
    {
        _inner.OpenByLocationId(location);
        _logPrefix = $"LocId({location})";
        _logger.LogTrace("{LogPrefix} -> OpenByLocationId called. FluentFtdiState: {@FluentFtdiState}, location:{Location}", _logPrefix, _inner, location);
        return this;
    }

    public IFluentFtdi CloseIfNeeded(bool resetErrorStatus = false)
    {
        _inner.CloseIfNeeded(resetErrorStatus);
        _logger.LogTrace("{LogPrefix} -> CloseIfNeeded called. FluentFtdiState: {@FluentFtdiState}, resetErrorStatus:{ResetErrorStatus}", _logPrefix, _inner, resetErrorStatus);
        return this;
    }

    public IFluentFtdi GetNumberOfBytesAvailable(out uint bytesAvailable)
    {
        _inner.GetNumberOfBytesAvailable(out bytesAvailable);
        // Each poll counts as one read attempt in the per-second report. This is the only place
        // _numberOfReads grows.
        Interlocked.Increment(ref _numberOfReads);
        // Polls that find no data are not logged, so a tight polling loop does not fill the trace
        // log with empty results. Such polls still add to the attempt count above.
        if (bytesAvailable > 0)
        {
            _logger.LogTrace("{LogPrefix} -> GetNumberOfBytesAvailable called. FluentFtdiState: {@FluentFtdiState}, bytesAvailable:{BytesAvailable}", _logPrefix, _inner, bytesAvailable);
        }
        return this;
    }

    public IFluentFtdi GetNumberOfDevices(out uint devicesAvailable)
    {
        _inner.GetNumberOfDevices(out devicesAvailable);
        _logger.LogTrace("{LogPrefix} -> GetNumberOfDevices called. FluentFtdiState: {@FluentFtdiState}, devicesAvailable:{DevicesAvailable}", _logPrefix, _inner, devicesAvailable);
        return this;
    }

    public IFluentFtdi GetDeviceList(out List<FT_DEVICE_INFO_NODE>? devices)
    {
        _inner.GetDeviceList(out devices);
        _logger.LogTrace("{LogPrefix} -> GetDeviceList called. FluentFtdiState: {@FluentFtdiState}, devices:{@Devices}", _logPrefix, _inner, devices);
        return this;
    }

    public IFluentFtdi SetResetPipeRetryCount(uint resetPipeRetryCount)
    {
        _inner.SetResetPipeRetryCount(resetPipeRetryCount);
        _logger.LogTrace("{LogPrefix} -> SetResetPipeRetryCount called. FluentFtdiState: {@FluentFtdiState}, resetPipeRetryCount:{ResetPipeRetryCount}", _logPrefix, _inner, resetPipeRetryCount);
        return this;
    }

    public IFluentFtdi Sleep(int millisecondsToSleep)
    {
        _inner.Sleep(millisecondsToSleep);
        _logger.LogTrace("{LogPrefix} -> Sleep called. FluentFtdiState: {@FluentFtdiState}, millisecondsToSleep:{MillisecondsToSleep}", _logPrefix, _inner, millisecondsToSleep);
        return this;
    }

    public void Dispose()
    {
        _logger.LogTrace("Disposing");
        // The timer subscription is disposed before the inner object, so no further counter
        // reports are written while the wrapped connection is torn down.
        _disposable.Dispose();
        _inner.Dispose();
        _logger.LogTrace("Disposed");
        return;
    }
}
