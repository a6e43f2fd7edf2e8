// Stand-in for the native FTDI D2XX device layer (the vendor driver cannot be had here): it
// reports no attached devices, so opening fails with FT_DEVICE_NOT_FOUND and every call that needs
// an open device answers FT_DEVICE_NOT_OPENED. Nothing is ever read from or written to hardware.
namespace NorraVio.Ftdi.Ftdi;

public class FtdiDevice : IFtdiDevce
{
    private const FT_STATUS NotOpened = FT_STATUS.FT_DEVICE_NOT_OPENED;

    /// <summary>
    /// IsOpen is fixed at false here. With the real driver it turns true after a successful open.
    /// </summary>
    public bool IsOpen => false;

    /// <summary>
    /// The device count is always 0 here, whatever is plugged in, while the real driver counts the
    /// attached devices.
    /// </summary>
    public FT_STATUS GetNumberOfDevices(ref uint devcount)
    {
        devcount = 0;
        return FT_STATUS.FT_OK;
    }

    public FT_STATUS GetDeviceList(out FT_DEVICE_INFO_NODE[] devicelist)
    {
        devicelist = [];
        return FT_STATUS.FT_OK;
    }

    /// <summary>
    /// The index, serial number, description and location are all ignored. No argument can make an
    /// open succeed here, unlike the real driver, which opens the matching attached device.
    /// </summary>
    public FT_STATUS OpenByIndex(uint index) => FT_STATUS.FT_DEVICE_NOT_FOUND;
    public FT_STATUS OpenBySerialNumber(string serialnumber) => FT_STATUS.FT_DEVICE_NOT_FOUND;
    public FT_STATUS OpenByDescription(string description) => FT_STATUS.FT_DEVICE_NOT_FOUND;
    public FT_STATUS OpenByLocation(uint location) => FT_STATUS.FT_DEVICE_NOT_FOUND;

    /// <summary>
    /// Nothing is open, so there is nothing to close.
    /// </summary>
    public FT_STATUS Close() => FT_STATUS.FT_OK;

    public FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead)
    {
        numBytesRead = 0;
        return NotOpened;
    }

    public FT_STATUS Read(out string dataBuffer, uint numBytesToRead, ref uint numBytesRead)
    {
        dataBuffer = string.Empty;
        numBytesRead = 0;
        return NotOpened;
    }

    /// <summary>
    /// The buffer and the requested count are ignored. Nothing is sent, and the written count is
    /// always reset to 0.
    /// </summary>
    public FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten) => NotWritten(ref numBytesWritten);
    public FT_STATUS Write(byte[] dataBuffer, uint numBytesToWrite, ref uint numBytesWritten) => NotWritten(ref numBytesWritten);
    public FT_STATUS Write(string dataBuffer, int numBytesToWrite, ref uint numBytesWritten) => NotWritten(ref numBytesWritten);
    public FT_STATUS Write(string dataBuffer, uint numBytesToWrite, ref uint numBytesWritten) => NotWritten(ref numBytesWritten);

    private static FT_STATUS NotWritten(ref uint numBytesWritten)
    {
        numBytesWritten = 0;
        return NotOpened;
    }

    public FT_STATUS ResetDevice() => NotOpened;
    public FT_STATUS Purge(uint purgemask) => NotOpened;
    public FT_STATUS SetEventNotification(uint eventmask, EventWaitHandle eventhandle) => NotOpened;
    public FT_STATUS StopInTask() => NotOpened;
    public FT_STATUS RestartInTask() => NotOpened;
    public FT_STATUS ResetPort() => NotOpened;
    public FT_STATUS CyclePort() => NotOpened;
    /// <summary>
    /// Rescan and Reload only return FT_OK. Unlike the real driver, they trigger no bus rescan and
    /// no driver reload, and the device count stays 0 afterwards.
    /// </summary>
    public FT_STATUS Rescan() => FT_STATUS.FT_OK;
    public FT_STATUS Reload(ushort VendorID, ushort ProductID) => FT_STATUS.FT_OK;
    public FT_STATUS SetBitMode(byte Mask, byte BitMode) => NotOpened;
    public FT_STATUS GetPinStates(ref byte BitMode) => NotOpened;
    public FT_STATUS ReadEEPROMLocation(uint Address, ref ushort EEValue) => NotOpened;
    public FT_STATUS WriteEEPROMLocation(uint Address, ushort EEValue) => NotOpened;
    public FT_STATUS EraseEEPROM() => NotOpened;
    public FT_STATUS ReadFT232BEEPROM(FT232B_EEPROM_STRUCTURE ee232b) => NotOpened;
    public FT_STATUS ReadFT2232EEPROM(FT2232_EEPROM_STRUCTURE ee2232) => NotOpened;
    public FT_STATUS ReadFT232REEPROM(FT232R_EEPROM_STRUCTURE ee232r) => NotOpened;
    public FT_STATUS ReadFT2232HEEPROM(FT2232H_EEPROM_STRUCTURE ee2232h) => NotOpened;
    public FT_STATUS ReadFT4232HEEPROM(FT4232H_EEPROM_STRUCTURE ee4232h) => NotOpened;
    public FT_STATUS ReadFT232HEEPROM(FT232H_EEPROM_STRUCTURE ee232h) => NotOpened;
    public FT_STATUS ReadXSeriesEEPROM(FT_XSERIES_EEPROM_STRUCTURE eeX) => NotOpened;
    public FT_STATUS WriteFT232BEEPROM(FT232B_EEPROM_STRUCTURE ee232b) => NotOpened;
    public FT_STATUS WriteFT2232EEPROM(FT2232_EEPROM_STRUCTURE ee2232) => NotOpened;
    public FT_STATUS WriteFT232REEPROM(FT232R_EEPROM_STRUCTURE ee232r) => NotOpened;
    public FT_STATUS WriteFT2232HEEPROM(FT2232H_EEPROM_STRUCTURE ee2232h) => NotOpened;
    public FT_STATUS WriteFT4232HEEPROM(FT4232H_EEPROM_STRUCTURE ee4232h) => NotOpened;
    public FT_STATUS WriteFT232HEEPROM(FT232H_EEPROM_STRUCTURE ee232h) => NotOpened;
    public FT_STATUS WriteXSeriesEEPROM(FT_XSERIES_EEPROM_STRUCTURE eeX) => NotOpened;

    public FT_STATUS EEReadUserArea(byte[] UserAreaDataBuffer, ref uint numBytesRead)
    {
        numBytesRead = 0;
        return NotOpened;
    }

    public FT_STATUS EEWriteUserArea(byte[] UserAreaDataBuffer) => NotOpened;
    public FT_STATUS GetDeviceType(ref FT_DEVICE DeviceType) => NotOpened;
    public FT_STATUS GetDeviceID(ref uint DeviceID) => NotOpened;

    public FT_STATUS GetDescription(out string Description)
    {
        Description = string.Empty;
        return NotOpened;
    }

    public FT_STATUS GetSerialNumber(out string SerialNumber)
    {
        SerialNumber = string.Empty;
        return NotOpened;
    }

    public FT_STATUS GetRxBytesAvailable(ref uint RxQueue)
    {
        RxQueue = 0;
        return NotOpened;
    }

    public FT_STATUS GetTxBytesWaiting(ref uint TxQueue)
    {
        TxQueue = 0;
        return NotOpened;
    }

    public FT_STATUS GetEventType(ref uint EventType) => NotOpened;
    public FT_STATUS GetModemStatus(ref byte ModemStatus) => NotOpened;
    public FT_STATUS GetLineStatus(ref byte LineStatus) => NotOpened;
    public FT_STATUS SetBaudRate(uint BaudRate) => NotOpened;
    public FT_STATUS SetDataCharacteristics(byte DataBits, byte StopBits, byte Parity) => NotOpened;
    public FT_STATUS SetFlowControl(ushort FlowControl, byte Xon, byte Xoff) => NotOpened;
    public FT_STATUS SetRTS(bool Enable) => NotOpened;
    public FT_STATUS SetDtr(bool Enable) => NotOpened;
    public FT_STATUS SetTimeouts(uint ReadTimeout, uint WriteTimeout) => NotOpened;
    public FT_STATUS SetBreak(bool Enable) => NotOpened;
    public FT_STATUS SetResetPipeRetryCount(uint ResetPipeRetryCount) => NotOpened;
    public FT_STATUS GetDriverVersion(ref uint DriverVersion) => NotOpened;

    /// <summary>
    /// There is no driver library; version 0 is reported.
    /// </summary>
    public FT_STATUS GetLibraryVersion(ref uint LibraryVersion)
    {
        LibraryVersion = 0;
        return FT_STATUS.FT_OK;
    }

    public FT_STATUS SetDeadmanTimeout(uint DeadmanTimeout) => NotOpened;
    public FT_STATUS SetLatency(byte Latency) => NotOpened;
    public FT_STATUS GetLatency(ref byte Latency) => NotOpened;
    public FT_STATUS InTransferSize(uint InTransferSize) => NotOpened;
    public FT_STATUS SetCharacters(byte EventChar, bool EventCharEnable, byte ErrorChar, bool ErrorCharEnable) => NotOpened;
    public FT_STATUS EEUserAreaSize(ref uint UASize) => NotOpened;

    public FT_STATUS GetCOMPort(out string ComPortName)
    {
        ComPortName = string.Empty;
        return NotOpened;
    }
}
