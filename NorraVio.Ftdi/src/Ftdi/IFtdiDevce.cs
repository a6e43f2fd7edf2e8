/*
 * Low-level device contract in which every member returns an FT_STATUS, and ThrowIfNotOk can turn
 * that into an FtdiException. Counts, strings and arrays come back through ref or out arguments,
 * so those values should be read only after checking the status. The members cover device
 * discovery and opening, byte and text I/O, line and timing settings, queue and status queries,
 * port resets, and EEPROM access for each device family.
 */
using NorraVio.Ftdi.Ftdi;

namespace NorraVio.Ftdi.Ftdi;

public interface IFtdiDevce
{
    bool IsOpen { get; }
    /// <summary>
    /// The count is written into the ref argument; the return value reports only whether the call
    /// succeeded.
    /// </summary>
    FT_STATUS GetNumberOfDevices(ref uint devcount);

    FT_STATUS GetDeviceList(out FT_DEVICE_INFO_NODE[] devicelist);
    FT_STATUS OpenByIndex(uint index);
    FT_STATUS OpenBySerialNumber(string serialnumber);
    FT_STATUS OpenByDescription(string description);
    FT_STATUS OpenByLocation(uint location);
    FT_STATUS Close();
    /// <summary>
    /// The byte overload fills a caller-supplied array, while the string overload creates its own
    /// result through out.
    /// </summary>
    FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead);
    FT_STATUS Read(out string dataBuffer, uint numBytesToRead, ref uint numBytesRead);

    /// <summary>
    /// These overloads differ only in whether the byte count is given as int or uint.
    /// </summary>
    FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten);
    FT_STATUS Write(byte[] dataBuffer, uint numBytesToWrite, ref uint numBytesWritten);

    /// <summary>
    /// Text overloads take a string in place of a byte array, with the same two count types.
    /// </summary>
    FT_STATUS Write(string dataBuffer, int numBytesToWrite, ref uint numBytesWritten); // Text
    FT_STATUS Write(string dataBuffer, uint numBytesToWrite, ref uint numBytesWritten); // Text

    FT_STATUS ResetDevice();
    FT_STATUS Purge(uint purgemask);

    FT_STATUS SetEventNotification(uint eventmask, EventWaitHandle eventhandle);

    /// <summary>
    /// StopInTask and RestartInTask form a pair that suspends and then resumes the in task.
    /// </summary>
    FT_STATUS StopInTask();

    FT_STATUS RestartInTask();

    FT_STATUS ResetPort();

    FT_STATUS CyclePort();

    FT_STATUS Rescan();

    /// <summary>
    /// Reload takes the vendor and product IDs as its two arguments.
    /// </summary>
    FT_STATUS Reload(ushort VendorID, ushort ProductID);

    FT_STATUS SetBitMode(byte Mask, byte BitMode);

    FT_STATUS GetPinStates(ref byte BitMode);

    FT_STATUS ReadEEPROMLocation(uint Address, ref ushort EEValue);


    FT_STATUS WriteEEPROMLocation(uint Address, ushort EEValue);

    FT_STATUS EraseEEPROM();

    /// <summary>
    /// Each device family has its own EEPROM structure type, so a Read or Write method must match
    /// the opened device's family.
    /// </summary>
    FT_STATUS ReadFT232BEEPROM(FT232B_EEPROM_STRUCTURE ee232b);

    FT_STATUS ReadFT2232EEPROM(FT2232_EEPROM_STRUCTURE ee2232);

    FT_STATUS ReadFT232REEPROM(FT232R_EEPROM_STRUCTURE ee232r);

    FT_STATUS ReadFT2232HEEPROM(FT2232H_EEPROM_STRUCTURE ee2232h);

    FT_STATUS ReadFT4232HEEPROM(FT4232H_EEPROM_STRUCTURE ee4232h);

    FT_STATUS ReadFT232HEEPROM(FT232H_EEPROM_STRUCTURE ee232h);

    FT_STATUS ReadXSeriesEEPROM(FT_XSERIES_EEPROM_STRUCTURE eeX);

    FT_STATUS WriteFT232BEEPROM(FT232B_EEPROM_STRUCTURE ee232b);

    FT_STATUS WriteFT2232EEPROM(FT2232_EEPROM_STRUCTURE ee2232);


    FT_STATUS WriteFT232REEPROM(FT232R_EEPROM_STRUCTURE ee232r);


    FT_STATUS WriteFT2232HEEPROM(FT2232H_EEPROM_STRUCTURE ee2232h);


    FT_STATUS WriteFT4232HEEPROM(FT4232H_EEPROM_STRUCTURE ee4232h);


    FT_STATUS WriteFT232HEEPROM(FT232H_EEPROM_STRUCTURE ee232h);


    FT_STATUS WriteXSeriesEEPROM(FT_XSERIES_EEPROM_STRUCTURE eeX);


    /// <summary>
    /// The user-area methods work on raw bytes; EEUserAreaSize reports the area's size through its
    /// ref argument.
    /// </summary>
    FT_STATUS EEReadUserArea(byte[] UserAreaDataBuffer, ref uint numBytesRead);

    FT_STATUS EEWriteUserArea(byte[] UserAreaDataBuffer);

    FT_STATUS GetDeviceType(ref FT_DEVICE DeviceType);

    FT_STATUS GetDeviceID(ref uint DeviceID);

    FT_STATUS GetDescription(out string Description);


    FT_STATUS GetSerialNumber(out string SerialNumber);


    /// <summary>
    /// RX bytes available and TX bytes waiting are separate queries for the receive and transmit
    /// queues.
    /// </summary>
    FT_STATUS GetRxBytesAvailable(ref uint RxQueue);

    FT_STATUS GetTxBytesWaiting(ref uint TxQueue);


    FT_STATUS GetEventType(ref uint EventType);

    FT_STATUS GetModemStatus(ref byte ModemStatus);

    FT_STATUS GetLineStatus(ref byte LineStatus);

    FT_STATUS SetBaudRate(uint BaudRate);

    FT_STATUS SetDataCharacteristics(byte DataBits, byte StopBits, byte Parity);

    FT_STATUS SetFlowControl(ushort FlowControl, byte Xon, byte Xoff);

    FT_STATUS SetRTS(bool Enable);

    FT_STATUS SetDtr(bool Enable);

    FT_STATUS SetTimeouts(uint ReadTimeout, uint WriteTimeout);

    FT_STATUS SetBreak(bool Enable);

    FT_STATUS SetResetPipeRetryCount(uint ResetPipeRetryCount);

    FT_STATUS GetDriverVersion(ref uint DriverVersion);

    FT_STATUS GetLibraryVersion(ref uint LibraryVersion);

    FT_STATUS SetDeadmanTimeout(uint DeadmanTimeout);

    FT_STATUS SetLatency(byte Latency);

    FT_STATUS GetLatency(ref byte Latency);

    FT_STATUS InTransferSize(uint InTransferSize);

    /// <summary>
    /// Each character comes paired with a flag that enables it.
    /// </summary>
    FT_STATUS SetCharacters(byte EventChar, bool EventCharEnable,

        byte ErrorChar, bool ErrorCharEnable);

    FT_STATUS EEUserAreaSize(ref uint UASize);

    FT_STATUS GetCOMPort(out string ComPortName);
}
