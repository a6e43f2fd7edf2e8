/*
 * Wraps one FTDI driver handle in a chainable API where every step returns the same instance, so
 * calls can be strung together without checking each result. A failing step sets IsFaulted, a
 * FaultedReason text and LastStatus, and every later step that checks IsFaulted then does nothing.
 * Most I/O and configuration steps also do nothing while the port is closed, without faulting, so
 * an open step has to come first in a chain. ResetErrorStatus, Close and PurgeAndClose clear the
 * fault so the instance can be reused; callers read IsFaulted once at the end of a chain.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using NorraVio.Infrastructure.Ftdi;

namespace NorraVio.Device.Connections.Usb.FluentInterface
{
    public class FluentFtdi : IFluentFtdi, IDisposable
    {
        /// <summary>
        /// The driver handle shared by every step; it is passed in rather than created here, yet
        /// Close, PurgeAndClose, ResetDevice and Dispose all close it.
        /// </summary>
        private readonly IFTDI _ftdi;

        public FluentFtdi(IFTDI ftdi)
        {
            _ftdi = ftdi;
        }

        public string FaultedReason { get; private set; } = string.Empty;
        public bool IsFaulted { get; private set; }
        /// <summary>
        /// Read live from the driver rather than tracked here, so it reflects closes made by any
        /// path, including ResetDevice.
        /// </summary>
        public bool IsOpen => _ftdi.IsOpen;
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public FT_STATUS LastStatus { get; private set; }

        /// <summary>
        /// Clears all three fault values without touching the port, so a faulted chain can continue
        /// from the next step.
        /// </summary>
        public IFluentFtdi ResetErrorStatus()
        {
            IsFaulted = false;
            FaultedReason = string.Empty;
            LastStatus = FT_STATUS.FT_OK;
            return this;
        }

        /// <summary>
        /// Driver exceptions are swallowed and the fault state is cleared whatever happened, so
        /// after this call the instance always reports not faulted.
        /// </summary>
        public void Close()
        {
            try
            {
                if (_ftdi.IsOpen) _ftdi.Close();
            }
            catch (Exception)
            {
                // ignored
            }

            IsFaulted = false;
            LastStatus = FT_STATUS.FT_OK;
            FaultedReason = string.Empty;
        }

        /// <summary>
        /// Purges only when open, but calls Close either way; any exception from either call is
        /// swallowed, and the fault state is then cleared as in Close.
        /// </summary>
        public void PurgeAndClose()
        {
            try
            {
                if (_ftdi.IsOpen) _ftdi.Purge(3);
                _ftdi.Close();
            }
            catch (Exception)
            {
                // ignored
            }

            IsFaulted = false;
            LastStatus = FT_STATUS.FT_OK;
            FaultedReason = string.Empty;
        }

        /// <summary>
        /// Unlike most steps this runs even when the chain is already faulted, and it overwrites
        /// the fault state with the reset outcome. An open port is closed after the reset whether
        /// or not the reset succeeded, so a later chain must open it again.
        /// </summary>
        public IFluentFtdi ResetDevice()
        {
            try
            {
                if (_ftdi.IsOpen)
                {
                    LastStatus = _ftdi.ResetDevice();
                    if (LastStatus == FT_STATUS.FT_OK)
                    {
                        _ftdi.Close();
                        FaultedReason = string.Empty;
                        IsFaulted = false;
                        return this;
                    }

                    _ftdi.Close();
                    FaultedReason = "Error resetting open Device. Device is now closed.";
                    IsFaulted = true;
                    return this;
                }

                // Resetting a closed port is reported as a fault with a synthetic FT_OTHER_ERROR
                // status, since the driver was never called.
                IsFaulted = true;
                LastStatus = FT_STATUS.FT_OTHER_ERROR;
                FaultedReason = "Cannot reset closed Ftdi-Connection";
            }
            catch (Exception ex)
            {
                IsFaulted = true;
                LastStatus = FT_STATUS.FT_OTHER_ERROR;
                FaultedReason = ex.Message;
            }

            return this;
        }

        /// <summary>
        /// Faults when any bytes are already waiting or when the query fails. For example, 4 stale
        /// bytes give the reason "Unexpected Data in ReceiveBuffer. Number of Bytes : 4".
        /// </summary>
        public IFluentFtdi CheckReceiveBuffer()
        {
            if (IsFaulted) return this;
            if (!IsOpen) return this;

            uint numberOfBytesAvailable = 0;
            LastStatus = _ftdi.GetRxBytesAvailable(ref numberOfBytesAvailable);
            if (numberOfBytesAvailable <= 0 && LastStatus == FT_STATUS.FT_OK) return this;

            IsFaulted = true;
            FaultedReason = $"Unexpected Data in ReceiveBuffer. Number of Bytes : {numberOfBytesAvailable}";
            return this;
        }

        /// <summary>
        /// Requires the whole buffer to be filled: a 16-byte buffer with 10 bytes read faults with
        /// "Expected: 16, Read: 10". A status other than FT_OK faults even when the count matches.
        /// </summary>
        public IFluentFtdi Read(byte[] readBuffer)
        {
            if (IsFaulted) return this;
            if (!IsOpen) return this;

            uint numberOfBytesRead = 0;
            uint numberOfBytes = (uint) readBuffer.Length;
            LastStatus = _ftdi.Read(readBuffer, numberOfBytes, ref numberOfBytesRead);

            if (LastStatus == FT_STATUS.FT_OK && numberOfBytes == numberOfBytesRead) return this;

            IsFaulted = true;
            FaultedReason =
                $"Unexpected Read-Buffer Length. Expected: {numberOfBytes}, Read: {numberOfBytesRead}, StatusCode: {LastStatus}";
            return this;
        }

        /// <summary>
        /// Accepts short reads and reports the count through the out value; only a status other
        /// than FT_OK faults, and then the count is reset to 0. The out value is 0 as well when the
        /// step is skipped.
        /// </summary>
        public IFluentFtdi Read(byte[] readBuffer, out uint numberOfBytesRead)
        {
            numberOfBytesRead = 0;

            if (IsFaulted) return this;
            if (!IsOpen) return this;

            uint numberOfBytes = (uint) readBuffer.Length;
            LastStatus = _ftdi.Read(readBuffer, numberOfBytes, ref numberOfBytesRead);

            if (LastStatus == FT_STATUS.FT_OK) return this;

            numberOfBytesRead = 0;
            IsFaulted = true;
            return this;
        }


        /// <summary>
        /// Faults unless every byte was written with FT_OK; writing 8 bytes with 6 accepted gives
        /// "Expected : 8, Written : 6" plus the status.
        /// </summary>
        public IFluentFtdi Write(byte[] writeBuffer)
        {
            if (IsFaulted) return this;
            if (!IsOpen) return this;

            uint numberOfBytesWritten = 0;
            LastStatus = _ftdi.Write(writeBuffer, (uint) writeBuffer.Length, ref numberOfBytesWritten);

            if ((long) numberOfBytesWritten == writeBuffer.Length && LastStatus == FT_STATUS.FT_OK) return this;

            IsFaulted = true;
            FaultedReason =
                $"Not all Bytes written. Expected : {writeBuffer.Length}, Written : {numberOfBytesWritten}, StatusCode : {LastStatus}";
            return this;
        }

        /// <summary>
        /// Partial writes are accepted and reported through the out value; only a status other than
        /// FT_OK faults and resets the count to 0.
        /// </summary>
        public IFluentFtdi Write(byte[] writeBuffer, out uint numberOfBytesWritten)
        {
            numberOfBytesWritten = 0;

            if (IsFaulted) return this;
            if (!IsOpen) return this;

            LastStatus = _ftdi.Write(writeBuffer, (uint) writeBuffer.Length, ref numberOfBytesWritten);

            if (LastStatus == FT_STATUS.FT_OK) return this;

            numberOfBytesWritten = 0;
            IsFaulted = true;
            return this;
        }

        /// <summary>
        /// Reads a single response byte. A non-OK status, no byte at all, 0x1f, or any value other
        /// than 0x79 each fault with their own reason; only 0x79 leaves the chain unfaulted.
        /// </summary>
        public IFluentFtdi WaitForAcknowledge()
        {
            if (IsFaulted) return this;
            if (!IsOpen) return this;

            byte[] numberOfBytesToRead = new byte[1];
            uint numberOfBytesRead = 0;
            LastStatus = _ftdi.Read(numberOfBytesToRead, (uint) numberOfBytesToRead.Length, ref numberOfBytesRead);

            if (LastStatus != FT_STATUS.FT_OK)
            {
                FaultedReason = "Invalid ReturnStatusCode";
                IsFaulted = true;

                return this;
            }

            if (numberOfBytesRead < numberOfBytesToRead.Length)
            {
                IsFaulted = true;
                FaultedReason = "No Answer";
            }
            else if (numberOfBytesToRead[0] == 0x1f)
            {
                IsFaulted = true;
                FaultedReason = "Not Acknowledged";
            }
            else if (numberOfBytesToRead[0] != 0x79)
            {
                FaultedReason = "Unknown ResponseCode";
                IsFaulted = true;
            }

            return this;
        }

        /// <summary>
        /// The open steps skip the IsOpen check, since opening is what makes the later steps run;
        /// they still do nothing after a fault.
        /// </summary>
        public IFluentFtdi OpenBySerialNumber(string serialNumber)
        {
            if (IsFaulted) return this;

            LastStatus = _ftdi.OpenBySerialNumber(serialNumber);
            if (LastStatus == FT_STATUS.FT_OK) return this;

            IsFaulted = true;
            FaultedReason = "Could not open FTDI by SerialNumber " + serialNumber;
            return this;
        }


        public IFluentFtdi OpenByIndex(uint index)
        {
            if (IsFaulted) return this;

            LastStatus = _ftdi.OpenByIndex(index);
            if (LastStatus == FT_STATUS.FT_OK) return this;

            IsFaulted = true;
            FaultedReason = $"Could not open FTDI by Index {index}";
            return this;
        }

        /// <summary>
        /// Only FT_DEVICE_NOT_OPENED gets a second attempt, after blocking the calling thread for
        /// one second; any other failure, or a failed retry, faults at once.
        /// </summary>
        public IFluentFtdi OpenByLocationId(uint location)
        {
            if (IsFaulted) return this;

            LastStatus = _ftdi.OpenByLocation(location);
            if (LastStatus == FT_STATUS.FT_OK) return this;

            if (LastStatus == FT_STATUS.FT_DEVICE_NOT_OPENED)
            {
                Thread.Sleep(1000);

                LastStatus = _ftdi.OpenByLocation(location);
                if (LastStatus == FT_STATUS.FT_OK) return this;
            }

            IsFaulted = true;
            FaultedReason = $"Could not open FTDI by Location {location}";
            return this;
        }

        /// <summary>
        /// A faulted chain returns here without closing, leaving the port open for Close,
        /// PurgeAndClose or Dispose to handle. With resetErrorStatus set, a failed close is not
        /// reported, because the fault state is cleared instead.
        /// </summary>
        public IFluentFtdi CloseIfNeeded(bool resetErrorStatus = false)
        {
            if (IsFaulted) return this;

            if (_ftdi.IsOpen)
                LastStatus = _ftdi.Close();
            else
                return this;

            if (resetErrorStatus) return ResetErrorStatus();

            if (LastStatus == FT_STATUS.FT_OK) return this;

            IsFaulted = true;
            FaultedReason = "Could not close FTDI";
            return this;
        }


        /// <summary>
        /// The out value is 0 whenever the step is skipped or the query fails, so callers can read
        /// it without checking IsFaulted first.
        /// </summary>
        public IFluentFtdi GetNumberOfBytesAvailable(out uint bytesAvailable)
        {
            bytesAvailable = 0;

            if (IsFaulted) return this;
            if (!IsOpen) return this;

            LastStatus = _ftdi.GetRxBytesAvailable(ref bytesAvailable);
            if (LastStatus == FT_STATUS.FT_OK) return this;

            bytesAvailable = 0;
            IsFaulted = true;
            FaultedReason = "Could not Get Bytes available.";
            return this;
        }

        public IFluentFtdi GetNumberOfDevices(out uint devicesAvailable)
        {
            devicesAvailable = 0;

            if (IsFaulted) return this;

            LastStatus = _ftdi.GetNumberOfDevices(ref devicesAvailable);
            if (LastStatus == FT_STATUS.FT_OK) return this;

            devicesAvailable = 0;
            IsFaulted = true;
            FaultedReason = "Could not get Number of Devices available.";
            return this;
        }

        /// <summary>
        /// The out list is never null: it is empty when skipped or on failure, and filled only when
        /// both driver calls succeed.
        /// </summary>
        public IFluentFtdi GetDeviceList(out List<FT_DEVICE_INFO_NODE> devices)
        {
            devices = new List<FT_DEVICE_INFO_NODE>();

            if (IsFaulted) return this;

            uint numberOfDevices = 0;
            LastStatus = _ftdi.GetNumberOfDevices(ref numberOfDevices);
            if (LastStatus != FT_STATUS.FT_OK)
            {
                IsFaulted = true;
                FaultedReason = "Could not get Number of Devices available.";
                return this;
            }

            // The array is sized from the device count just read, and the driver fills it in
            // place; a count of 0 gives an empty array and an empty list.
            FT_DEVICE_INFO_NODE[] tempDevices = new FT_DEVICE_INFO_NODE[numberOfDevices];
            LastStatus = _ftdi.GetDeviceList(tempDevices);
            if (LastStatus != FT_STATUS.FT_OK)
            {
                IsFaulted = true;
                FaultedReason = "Could not get DeviceList.";
                return this;
            }

            devices.AddRange(tempDevices);

            return this;
        }

        public IFluentFtdi SetResetPipeRetryCount(uint retryCount)
        {
            if (IsFaulted) return this;
            if (!IsOpen) return this;

            LastStatus = _ftdi.SetResetPipeRetryCount(retryCount);
            if (LastStatus == FT_STATUS.FT_OK) return this;

            IsFaulted = true;
            FaultedReason = "Could not set ResetPipeRetryCount.";
            return this;
        }

        /// <summary>
        /// Blocks the calling thread, but only while the chain is open and unfaulted, so a faulted
        /// chain ends at once.
        /// </summary>
        public IFluentFtdi Sleep(int millisecondsToSleep)
        {
            if (IsFaulted) return this;
            if (!IsOpen) return this;

            Thread.Sleep(millisecondsToSleep);
            return this;
        }

        public IFluentFtdi SetFlowControl(ushort flowControl, byte xon, byte xoff)
        {
            if (IsFaulted) return this;
            if (!IsOpen) return this;

            LastStatus = _ftdi.SetFlowControl(flowControl, xon, xoff);
            if (LastStatus == FT_STATUS.FT_OK) return this;

            IsFaulted = true;
            FaultedReason = "Could not set Flowcontrol.";
            return this;
        }

        public IFluentFtdi SetRts(bool enable)
        {
            if (IsFaulted) return this;
            if (!IsOpen) return this;

            LastStatus = _ftdi.SetRTS(enable);
            if (LastStatus == FT_STATUS.FT_OK) return this;

            IsFaulted = true;
            FaultedReason = "Could not set RTS.";
            return this;
        }

        public IFluentFtdi SetDtr(bool enable)
        {
            if (IsFaulted) return this;
            if (!IsOpen) return this;

            LastStatus = _ftdi.SetDtr(enable);
            if (LastStatus == FT_STATUS.FT_OK) return this;

            IsFaulted = true;
            FaultedReason = "Could not set DTR.";
            return this;
        }

        public IFluentFtdi Purge(uint mask)
        {
            if (IsFaulted) return this;
            if (!IsOpen) return this;

            LastStatus = _ftdi.Purge(mask);
            if (LastStatus == FT_STATUS.FT_OK) return this;

            IsFaulted = true;
            FaultedReason = "Could not Purge.";
            return this;
        }

        /// <summary>
        /// An existing fault is kept, so the first recorded reason survives; LastStatus gets
        /// FT_OTHER_ERROR because no driver call took place.
        /// </summary>
        public IFluentFtdi ForceFaulted(string message = "User aborted")
        {
            if (IsFaulted) return this;

            LastStatus = FT_STATUS.FT_OTHER_ERROR;
            IsFaulted = true;
            FaultedReason = message;

            return this;
        }

        public IFluentFtdi SetTimeouts(uint readTimeout, uint writeTimeout)
        {
            if (IsFaulted) return this;
            if (!IsOpen) return this;

            LastStatus = _ftdi.SetTimeouts(readTimeout, writeTimeout);
            if (LastStatus == FT_STATUS.FT_OK) return this;

            IsFaulted = true;
            FaultedReason = "Could not set Timeout.";
            return this;
        }

        public IFluentFtdi SetBaudRate(uint baudRate)
        {
            if (IsFaulted) return this;
            if (!IsOpen) return this;

            LastStatus = _ftdi.SetBaudRate(baudRate);
            if (LastStatus == FT_STATUS.FT_OK) return this;

            IsFaulted = true;
            FaultedReason = "Could not set BaudRate.";
            return this;
        }

        public IFluentFtdi SetDataCharacteristics(byte dataBits, byte stopBits, byte parity)
        {
            if (IsFaulted) return this;
            if (!IsOpen) return this;

            LastStatus = _ftdi.SetDataCharacteristics(dataBits, stopBits, parity);
            if (LastStatus == FT_STATUS.FT_OK) return this;

            IsFaulted = true;
            FaultedReason = "Could not set SetDataCharacteristics.";
            return this;
        }

        public IFluentFtdi InTransferSize(uint inTransferSize)
        {
            if (IsFaulted) return this;
            if (!IsOpen) return this;

            LastStatus = _ftdi.InTransferSize(inTransferSize);
            if (LastStatus == FT_STATUS.FT_OK) return this;

            IsFaulted = true;
            FaultedReason = "Could not set InTransferSize.";
            return this;
        }

        public IFluentFtdi SetLatency(byte latency)
        {
            if (IsFaulted) return this;
            if (!IsOpen) return this;

            LastStatus = _ftdi.SetLatency(latency);
            if (LastStatus == FT_STATUS.FT_OK) return this;

            IsFaulted = true;
            FaultedReason = "Could not set Latency.";
            return this;
        }

        public void Dispose()
        {
            // A closed port is left untouched here. An open port is purged and closed whether or
            // not the chain is faulted.
            if (!IsOpen) return;

            _ftdi.Purge(3);
            _ftdi.Close();
        }
    }
}
