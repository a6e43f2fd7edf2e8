/*
 * Wraps one FTDI device in a chainable API, where each method returning IFluentFtdi returns this
 * so that open, configure, read and write calls can be strung together. Most calls hand a non-OK
 * status to ThrowIfNotOk along with a descriptive message. The device object is the only shared
 * state, and its IsOpen flag is checked by ThrowIfClosed in the methods that need an open handle.
 * A caller opens by serial number, index or location first. Close and PurgeAndClose end a session
 * and log errors instead of rethrowing them.
 */
using NorraVio.Ftdi.Extensions;
using NorraVio.Ftdi.Ftdi;
using Microsoft.Extensions.Logging;

namespace NorraVio.Ftdi.FluentInterface
{
    public class FluentFtdi(IFtdiDevce ftdi, ILogger<FluentFtdi> logger) : IFluentFtdi, IDisposable
    {
        /// <summary>
        /// The single byte read by WaitForAcknowledge is compared with these two codes, and any
        /// other value is rejected as unknown.
        /// </summary>
        private const byte AcknowledgeNot = 31;
        private const byte Acknowledge = 121;

        /// <summary>
        /// The wrapper holds no open flag of its own; IsOpen reads the state from this device each
        /// time.
        /// </summary>
        private readonly IFtdiDevce _ftdi = ftdi;
        private readonly ILogger<FluentFtdi> _logger = logger;

        public bool IsOpen => _ftdi.IsOpen;

        /// <summary>
        /// Closes only when open and logs any exception instead of throwing, so it can sit in
        /// cleanup code without raising.
        /// </summary>
        public void Close()
        {
            try
            {
                if (IsOpen)
                {
                    _ftdi.Close();
                }
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Error closing FTDI device");
            }
        }
        /// <summary>
        /// Purges both receive and transmit buffers first; Close is called even when the device is
        /// not open, and any exception is logged, not rethrown.
        /// </summary>
        public void PurgeAndClose()
        {
            try
            {
                if (IsOpen)
                {
                    _ftdi.Purge(FT_PURGE.FT_PURGE_RX | FT_PURGE.FT_PURGE_TX);
                }
                _ftdi.Close();
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Error purging and closing FTDI device");
            }
        }

        /// <summary>
        /// An open device is closed after the reset whether or not the reset worked, so the caller
        /// must reopen it. The status is checked only after the close. On a closed device it raises
        /// FT_OTHER_ERROR without touching the hardware.
        /// </summary>
        public IFluentFtdi ResetDevice()
        {
            if (IsOpen)
            {
                var status = _ftdi.ResetDevice();
                _ftdi.Close();
                status.ThrowIfNotOk("Error resetting open Device. Device is now closed.");
                return this;
            }
            FT_STATUS.FT_OTHER_ERROR.ThrowIfNotOk("Cannot reset closed Ftdi-Connection");
            return this;
        }

        /// <summary>
        /// Fails if the receive queue holds any byte; for example, 3 leftover bytes give an error
        /// naming 3, so a later read cannot pick up stale data.
        /// </summary>
        public IFluentFtdi CheckReceiveBuffer()
        {
            ThrowIfClosed();
            uint numberOfBytesAvailable = 0;
            _ftdi.GetRxBytesAvailable(ref numberOfBytesAvailable).ThrowIfNotOk("Failed get rx bytes");

            if (numberOfBytesAvailable > 0)
            {
                FT_STATUS.FT_OTHER_ERROR.ThrowIfNotOk($"Unexpected Data in ReceiveBuffer. Number of Bytes : {numberOfBytesAvailable}");
            }
            return this;
        }

        /// <summary>
        /// Turns a closed device into an FT_DEVICE_NOT_OPENED error through ThrowIfNotOk.
        /// </summary>
        private void ThrowIfClosed()
        {
            if (!IsOpen)
            {
                FT_STATUS.FT_DEVICE_NOT_OPENED.ThrowIfNotOk("Fluent ftdi is closed");
            }
        }

        /// <summary>
        /// Demands an exact fill: reading fewer bytes than readBuffer.Length raises an error naming
        /// both the expected and actual counts.
        /// </summary>
        public IFluentFtdi Read(byte[] readBuffer)
        {
            ThrowIfClosed();
            uint numBytesRead = 0;

            uint numberOfBytesToRead = (uint)readBuffer.Length;
            _ftdi.Read(readBuffer, numberOfBytesToRead, ref numBytesRead).ThrowIfNotOk("Failed read");

            if (numberOfBytesToRead == numBytesRead)
            {
                return this;
            }

            FT_STATUS.FT_OTHER_ERROR.ThrowIfNotOk($"Unexpected Read-Buffer Length. Expected: {numberOfBytesToRead}, Read: {numBytesRead}");

            return this;
        }

        /// <summary>
        /// The requested count is clamped to the buffer size, so asking for 20 bytes into an 8-byte
        /// buffer reads at most 8. A short read is not an error, so the caller must check
        /// numberOfBytesRead.
        /// </summary>
        public IFluentFtdi Read(byte[] readBuffer, uint numberOfBytesToRead, out uint numberOfBytesRead)
        {
            numberOfBytesRead = 0;
            ThrowIfClosed();

            if (numberOfBytesToRead > readBuffer.Length)
            {
                numberOfBytesToRead = (uint)readBuffer.Length;
            }

            _ftdi.Read(readBuffer, numberOfBytesToRead, ref numberOfBytesRead).ThrowIfNotOk($"Failed read with bytes");

            return this;
        }

        /// <summary>
        /// Every byte must be accepted; a partial write such as 5 of 8 is raised as an error with
        /// both counts.
        /// </summary>
        public IFluentFtdi Write(byte[] writeBuffer)
        {
            ThrowIfClosed();
            uint numBytesWritten = 0;
            _ftdi.Write(writeBuffer, (uint)writeBuffer.Length, ref numBytesWritten).ThrowIfNotOk("Failed write");
            if (numBytesWritten == writeBuffer.Length)
            {
                return this;
            }

            FT_STATUS.FT_OTHER_ERROR.ThrowIfNotOk(($"Not all Bytes written. Expected : {writeBuffer.Length}, Written : {numBytesWritten}"));
            return this;
        }

        /// <summary>
        /// Reports the written count without comparing it to the buffer length, leaving partial
        /// writes to the caller.
        /// </summary>
        public IFluentFtdi Write(byte[] writeBuffer, out uint numberOfBytesWritten)
        {
            numberOfBytesWritten = 0;
            ThrowIfClosed();
            _ftdi.Write(writeBuffer, (uint)writeBuffer.Length, ref numberOfBytesWritten).ThrowIfNotOk("Failed write");

            return this;
        }

        /// <summary>
        /// Reads one response byte and checks three cases in order: too few bytes, then the
        /// negative code, then anything other than the positive code. Each case raises a distinct
        /// error, and only the positive code lets the chain go on.
        /// </summary>
        public IFluentFtdi WaitForAcknowledge()
        {
            ThrowIfClosed();
            var receiveBuffer = new byte[1];

            uint numBytesRead = 0;
            _ftdi.Read(receiveBuffer, (uint)receiveBuffer.Length, ref numBytesRead).ThrowIfNotOk("Failed wait for ack");

            if (numBytesRead < receiveBuffer.Length)
            {
                FT_STATUS.FT_OTHER_ERROR.ThrowIfNotOk($"Expected to read {receiveBuffer.Length} bytes, got {numBytesRead} bytes");
            }
            else if (receiveBuffer[0] == AcknowledgeNot)
            {
                FT_STATUS.FT_OTHER_ERROR.ThrowIfNotOk("Not acknowledged");
            }
            else if (receiveBuffer[0] != Acknowledge)
            {
                FT_STATUS.FT_OTHER_ERROR.ThrowIfNotOk("Unknown ResponseCode");
            }

            return this;
        }

        public IFluentFtdi OpenBySerialNumber(string serialNumber)
        {
            _ftdi.OpenBySerialNumber(serialNumber).ThrowIfNotOk("Could not open FTDI by SerialNumber " + serialNumber);
            return this;
        }

        public IFluentFtdi OpenByIndex(uint index)
        {
            var status = _ftdi.OpenByIndex(index);
            status.ThrowIfNotOk($"Could not open FTDI by Index {index}");
            return this;
        }

        public IFluentFtdi OpenByLocationId(uint location)
        {
            var status = _ftdi.OpenByLocation(location);
            // Only this status triggers the single retry; any other failure is reported at once,
            // and the pause blocks the calling thread.
            if (status == FT_STATUS.FT_DEVICE_NOT_OPENED)
            {
                //try again once more after one second
                Thread.Sleep(1000);
                status = _ftdi.OpenByLocation(location);
            }
            status.ThrowIfNotOk($"Could not open FTDI by Location {location}");
            return this;
        }

        /// <summary>
        /// The Linux check comes before the open check, so on Linux the call throws a plain
        /// Exception even for a closed device.
        /// </summary>
        public IFluentFtdi SetEventNotification(uint eventMask, EventWaitHandle eventHandle)
        {
            if (OperatingSystem.IsLinux())
            {
                throw new Exception("SetEventNotification does not properly work in linux, especially with FT_EVENTS.FT_EVENT_RXCHAR it crashes");
            }
            ThrowIfClosed();
            _ftdi.SetEventNotification(eventMask, eventHandle).ThrowIfNotOk("Could not set event notification");

            return this;
        }

        /// <summary>
        /// Unlike Close, a failing close status is raised here rather than logged; on a closed
        /// device it does nothing.
        /// </summary>
        public IFluentFtdi CloseIfNeeded(bool resetErrorStatus = false)
        {
            if (IsOpen)
            {
                _ftdi.Close().ThrowIfNotOk("Failed close if needed");
            }

            return this;
        }

        public IFluentFtdi GetNumberOfBytesAvailable(out uint bytesAvailable)
        {
            bytesAvailable = 0;
            ThrowIfClosed();

            _ftdi.GetRxBytesAvailable(ref bytesAvailable).ThrowIfNotOk("Could not Get Bytes available.");
            return this;
        }

        /// <summary>
        /// Needs no open device, so it can be called before choosing which device to open.
        /// </summary>
        public IFluentFtdi GetNumberOfDevices(out uint devicesAvailable)
        {
            devicesAvailable = 0;
            _ftdi.GetNumberOfDevices(ref devicesAvailable).ThrowIfNotOk("Could not get Number of Devices available.");
            return this;
        }

        /// <summary>
        /// Copies the returned entries into a new list for the caller; like GetNumberOfDevices, it
        /// works without an open device.
        /// </summary>
        public IFluentFtdi GetDeviceList(out List<FT_DEVICE_INFO_NODE> devices)
        {
            devices = new List<FT_DEVICE_INFO_NODE>();
            _ftdi.GetDeviceList(out var ftdcis).ThrowIfNotOk("Could not get DeviceList.");
            devices.AddRange(ftdcis);
            return this;

        }

        public IFluentFtdi SetResetPipeRetryCount(uint retryCount)
        {
            ThrowIfClosed();
            _ftdi.SetResetPipeRetryCount(retryCount).ThrowIfNotOk("Could not set ResetPipeRetryCount.");
            return this;
        }

        /// <summary>
        /// Blocks the calling thread, but checks the open state first, so a closed chain fails
        /// before the pause rather than after it.
        /// </summary>
        public IFluentFtdi Sleep(int millisecondsToSleep)
        {
            ThrowIfClosed();
            Thread.Sleep(millisecondsToSleep);
            return this;
        }

        public IFluentFtdi SetFlowControl(ushort flowControl, byte xon, byte xoff)
        {
            ThrowIfClosed();

            _ftdi.SetFlowControl(flowControl, xon, xoff).ThrowIfNotOk("Could not set Flowcontrol.");

            return this;
        }

        public IFluentFtdi SetRts(bool enable)
        {
            ThrowIfClosed();

            _ftdi.SetRTS(enable).ThrowIfNotOk("Could not set RTS.");

            return this;
        }

        public IFluentFtdi SetDtr(bool enable)
        {
            ThrowIfClosed();

            _ftdi.SetDtr(enable).ThrowIfNotOk("Could not set DTR.");

            return this;
        }

        /// <summary>
        /// mask combines FT_PURGE flags; for example, FT_PURGE_RX | FT_PURGE_TX = 0x03 clears both
        /// buffers.
        /// </summary>
        public IFluentFtdi Purge(uint mask)
        {
            ThrowIfClosed();

            _ftdi.Purge(mask).ThrowIfNotOk("Could not Purge.");
            return this;
        }

        public IFluentFtdi SetTimeouts(uint readTimeout, uint writeTimeout)
        {
            ThrowIfClosed();

            _ftdi.SetTimeouts(readTimeout, writeTimeout).ThrowIfNotOk("Could not set Timeout.");
            return this;
        }

        public IFluentFtdi SetBaudRate(uint baudRate)
        {
            ThrowIfClosed();

            _ftdi.SetBaudRate(baudRate).ThrowIfNotOk("Could not set BaudRate.");
            return this;
        }

        public IFluentFtdi SetDataCharacteristics(byte dataBits, byte stopBits, byte parity)
        {
            ThrowIfClosed();

            _ftdi.SetDataCharacteristics(dataBits, stopBits, parity).ThrowIfNotOk("Could not set SetDataCharacteristics.");
            return this;
        }

        public IFluentFtdi InTransferSize(uint inTransferSize)
        {
            ThrowIfClosed();

            _ftdi.InTransferSize(inTransferSize).ThrowIfNotOk("Could not set InTransferSize.");
            return this;
        }

        public IFluentFtdi SetLatency(Byte latency)
        {
            ThrowIfClosed();

            _ftdi.SetLatency(latency).ThrowIfNotOk("Could not set Latency.");
            return this;
        }

        /// <summary>
        /// Logs the library version at information level rather than returning it, and works
        /// without an open device.
        /// </summary>
        public IFluentFtdi PrintFtdiLibraryVersion()
        {
            uint version = 0;

            _ftdi.GetLibraryVersion(ref version);
            string formattedVersion = GetVersion(version);

            _logger.LogInformation("FTDI Library Version: {Version}", formattedVersion);
            return this;
        }

        /// <summary>
        /// Takes three bytes as major.minor.build and prints each in hex, so 0x00030216 gives
        /// 3.2.16; the top byte is dropped.
        /// </summary>
        private static string GetVersion(uint version)
        {
            uint major = (version >> 16) & 0xFF;
            uint minor = (version >> 8) & 0xFF;
            uint build = version & 0xFF;
            return $"{major:X}.{minor:X}.{build:X}";
        }

        /// <summary>
        /// Purges both buffers and closes only when open; unlike PurgeAndClose, exceptions are not
        /// caught here.
        /// </summary>
        public void Dispose()
        {
            if (IsOpen)
            {
                _ftdi.Purge(FT_PURGE.FT_PURGE_RX | FT_PURGE.FT_PURGE_TX);
                if (IsOpen)
                {
                    _ftdi.Close();
                }
            }
        }
    }
}
