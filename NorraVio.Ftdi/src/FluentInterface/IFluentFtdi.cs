/*
 * Chainable contract for one FTDI device. Configuration, open, I/O and query methods return the
 * same interface so calls can be strung together, and their results come back through out
 * parameters. Close and PurgeAndClose return nothing and so end a chain. IDisposable lets the
 * whole object be released.
 */
using System.Collections.Generic;
using NorraVio.Ftdi.Ftdi;

namespace NorraVio.Ftdi.FluentInterface;

public interface IFluentFtdi : IDisposable
{
    bool IsOpen { get; }

    /// <summary>
    ///     Closes the connection to the FTDI device.
    /// </summary>
    void Close();

    void PurgeAndClose();

    /// <summary>
    ///     Winddown the FTDI USB connection
    /// </summary>
    IFluentFtdi ResetDevice();

    IFluentFtdi CheckReceiveBuffer();

    IFluentFtdi Read(byte[] readBuffer, uint numberOfBytesToRead, out uint numberOfBytesRead);

    /// <summary>
    /// This overload leaves the caller no byte count, so the log decorator tallies the full buffer
    /// length for it.
    /// </summary>
    IFluentFtdi Write(byte[] writeBuffer);
    IFluentFtdi Write(byte[] writeBuffer, out uint numberOfBytesWritten);
    IFluentFtdi WaitForAcknowledge();

    IFluentFtdi SetFlowControl(ushort flowControl, byte xon, byte xoff);
    IFluentFtdi SetRts(bool enable);
    IFluentFtdi SetBaudRate(uint baudRate);
    IFluentFtdi SetDataCharacteristics(byte dataBits, byte stopBits, byte parity);
    IFluentFtdi InTransferSize(uint inTransferSize);
    IFluentFtdi SetLatency(byte latency);
    IFluentFtdi SetTimeouts(uint readTimeout, uint writeTimeout);
    IFluentFtdi SetDtr(bool enable);
    IFluentFtdi Purge(uint mask);

    IFluentFtdi OpenBySerialNumber(string serialNumber);
    IFluentFtdi OpenByIndex(uint index);
    IFluentFtdi OpenByLocationId(uint location);
    IFluentFtdi CloseIfNeeded(bool resetErrorStatus = false);
    /// <summary>
    /// The log decorator counts each call to this method as one read attempt.
    /// </summary>
    IFluentFtdi GetNumberOfBytesAvailable(out uint bytesAvailable);
    IFluentFtdi GetNumberOfDevices(out uint devicesAvailable);
    /// <summary>
    /// Returns a List, whereas IFtdiDevce.GetDeviceList yields an array of the same node type.
    /// </summary>
    IFluentFtdi GetDeviceList(out List<FT_DEVICE_INFO_NODE> devices);
    IFluentFtdi SetResetPipeRetryCount(uint resetPipeRetryCount);
    IFluentFtdi Sleep(int millisecondsToSleep);
    IFluentFtdi PrintFtdiLibraryVersion();

    IFluentFtdi SetEventNotification(uint eventMask, EventWaitHandle eventHandle);
}
