/*
 * Wraps another IFluentFtdi and forwards each call to it, writing trace entries that show serial
 * traffic as short, readable lines. Written data and counted reads are decoded as ASCII and passed
 * through CleanString, so carriage returns and line feeds appear as visible markers. Reads that
 * report a count log with "<--", writes with "-->", and polls that find data with "-->?". Other
 * calls log their name, their arguments and the wrapped object's state after the call. Chainable
 * methods return this decorator so a fluent chain stays wrapped, and the class runs no timer.
 */
using System.Text;

using NorraVio.Infrastructure.Ftdi;

using Microsoft.Extensions.Logging;

namespace NorraVio.Device.Connections.Usb.FluentInterface;

public class ReadableFluentFtdiLogDecorator : IFluentFtdi
{
    private readonly ILogger<ReadableFluentFtdiLogDecorator> _logger;
    private readonly IFluentFtdi _inner;
    /// <summary>
    /// Incremented once per byte-availability poll.
    /// </summary>
    private uint _numberOfReads = 0;

    const Char StartOfHeader = '\x01';
    const Char StartOfData = '\x02';
    const Char EndOfData = '\x03';
    /// <summary>
    /// Device label for log lines. It is "unknown" until an Open method returns, after which it
    /// takes a form such as "Index3", with no parentheses.
    /// </summary>
    private string _logPrefix = "unknown";

    public ReadableFluentFtdiLogDecorator(ILogger<ReadableFluentFtdiLogDecorator> logger, IFluentFtdi inner)
    {
        _logger = logger;
        _inner = inner;
    }

    public bool IsFaulted => _inner.IsFaulted;

    public string FaultedReason => _inner.FaultedReason;

    public bool IsOpen => _inner.IsOpen;

    public FT_STATUS LastStatus => _inner.LastStatus;

    /// <summary>
    /// As in the other decorator, each method forwards first and logs afterward, so the logged
    /// state reflects the completed call and an exception skips the log entry.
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
        // ASCII decoding turns any byte above 0x7F into '?'. The whole buffer is decoded, whatever
        // number of bytes actually arrived.
        var message = CleanString(Encoding.ASCII.GetString(readBuffer));
        _logger.LogTrace("{LogPrefix} -> Read called. FluentFtdiState: {@FluentFtdiState}, Buffer: {@Buffer}", _logPrefix, _inner, message);
        return this;
    }

    public IFluentFtdi Read(byte[] readBuffer, out uint numberOfBytesRead)
    {
        _inner.Read(readBuffer, out numberOfBytesRead);
        // The full buffer is decoded even though numberOfBytesRead is known, so any bytes past the
        // received count also appear in the line.
        var message = CleanString(Encoding.ASCII.GetString(readBuffer));
        // Compact receive line holding only the prefix and the text, with no state dump.
        _logger.LogTrace("{LogPrefix} <-- {@Buffer}", _logPrefix, message);
        return this;
    }

    public IFluentFtdi Write(byte[] writeBuffer)
    {
        _inner.Write(writeBuffer);
        var message = CleanString(Encoding.ASCII.GetString(writeBuffer));
        // Compact send line; the whole buffer is shown because this overload gets no count back.
        _logger.LogTrace("{LogPrefix} --> {@Buffer}", _logPrefix, message);
        return this;
    }
    public IFluentFtdi Write(byte[] writeBuffer, out uint numberOfBytesWritten)
    {
        _inner.Write(writeBuffer, out numberOfBytesWritten);
        // Only the bytes the inner call reports as written are decoded. For example, a 10-byte
        // buffer with 6 bytes written logs just the first 6 characters.
        var message = CleanString(Encoding.ASCII.GetString(writeBuffer[..(int) numberOfBytesWritten]));
        _logger.LogTrace("{LogPrefix} --> {@Buffer}", _logPrefix, message);
        return this;
    }

    /// <summary>
    /// Forwarded without any log entry.
    /// </summary>
    public IFluentFtdi WaitForAcknowledge()
    {
        _inner.WaitForAcknowledge();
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
        // For example, a serial number of "A1" produces the prefix "SerialNumberA1".
        _logPrefix = $"SerialNumber{serialNumber}";
        _logger.LogTrace("{LogPrefix} -> OpenBySerialNumber called. FluentFtdiState: {@FluentFtdiState}, serialNumber:{SerialNumber}", _logPrefix, _inner, serialNumber);
        return this;
    }

    public IFluentFtdi OpenByIndex(uint index)
    {
        _inner.OpenByIndex(index);
        _logPrefix = $"Index{index}";
        _logger.LogTrace("{LogPrefix} -> OpenByIndex called. FluentFtdiState: {@FluentFtdiState}, index:{Index}", _logPrefix, _inner, index);
        return this;
    }

    public IFluentFtdi OpenByLocationId(uint location)
    {
        _inner.OpenByLocationId(location);
        _logPrefix = $"LocId{location}";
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
        Interlocked.Increment(ref _numberOfReads);
        // Only polls that found data are logged, as the prefix, "-->?" and the byte count, for
        // example "Index0 -->? 12".
        if (bytesAvailable > 0)
        {
            _logger.LogTrace("{LogPrefix} -->? {BytesAvailable}", _logPrefix, bytesAvailable);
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

    /// <summary>
    /// Returns "" for null input. Trim runs first, so carriage returns and line feeds at either end
    /// are dropped rather than marked, and only inner ones become markers. For example, "OK\r\n"
    /// logs as "OK" and "A\rB" as "A&lt;NewLineCr&gt;B". Leading and trailing spaces and tabs are
    /// removed as well.
    /// </summary>
    string CleanString(string? text)
    {
        return text?.Trim().Replace("\r", "<NewLineCr>").Replace("\n", "<NewLineLf>") ?? "";
    }

    /// <summary>
    /// Disposes only the wrapped object, because this class holds no subscription of its own.
    /// </summary>
    public void Dispose()
    {
        _logger.LogTrace("Disposing");
        _inner.Dispose();
        _logger.LogTrace("Disposed");
        return;
    }
}
