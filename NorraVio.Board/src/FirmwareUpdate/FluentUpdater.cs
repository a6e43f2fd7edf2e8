/*
 * Flashes an STM32 over an FTDI serial link through chained calls. Open configures the port. Init
 * resets the target and reads its bootloader version and supported commands. Erase clears sectors
 * 0 to 6, and Write sends the image in 256-byte blocks from 0x0800_0000. Init must run before
 * Erase and Write because both check SupportedCommands, which only Init fills. Each stage
 * publishes progress on UpdateStatus. Failures are rethrown as FluentUpdaterException, or as
 * FluentUpdaterInitUpdateException from Init.
 */
using System.Diagnostics;
using System.Reactive.Subjects;
using NorraVio.Board.Enums;
using NorraVio.Ftdi.FluentInterface;
using Microsoft.Extensions.Logging;

namespace NorraVio.Board.FirmwareUpdate;

// ReSharper disable once InconsistentNaming
public sealed class FluentUpdater : IFluentUpdater
{

    /// <summary>
    /// ASCII XON (DC1) and XOFF (DC3) characters, handed to the port's flow control setup.
    /// </summary>
    private const byte XOn = 0x11;
    private const byte XOff = 0x13;

    private readonly IFluentFtdi _fluentFtdi;
    private readonly ILogger _logger;
    /// <summary>
    /// Progress stream behind UpdateStatus. OnNext delivers each event synchronously on the thread
    /// running the step.
    /// </summary>
    private readonly Subject<FirmwareResult<UpdateStatus>> _upstream = new();

    public FluentUpdater(ILogger logger, IFluentFtdi fluentFtdi)
    {
        _logger = logger;
        _fluentFtdi = fluentFtdi;
    }

    public List<StmCommand> SupportedCommands { get; private set; } = [];
    public string BootloaderVersion { get; set; } = string.Empty;
    public IObservable<FirmwareResult<UpdateStatus>> UpdateStatus => _upstream;

    /// <summary>
    /// Closes any earlier connection first, so a repeated Open starts from a closed device. Any
    /// setup error becomes a FluentUpdaterException, which FirmwareUpdater reports as Failed.
    /// </summary>
    public IFluentUpdater Open(uint locationId, int retryCount)
    {
        try
        {
            _fluentFtdi
                .CloseIfNeeded()
                .OpenByLocationId(locationId)
                .SetFlowControl(0x0000, XOn, XOff)
                .SetTimeouts(5000, 1000)
                .SetBaudRate(57600)
                .SetDataCharacteristics(8, 0, 2)
                .InTransferSize(0x100)
                .SetLatency(0x01);
            _logger.LogTrace("{LocationId} -> FluentUpdater Open successful", locationId);
            return this;
        }
        catch (Exception ex)
        {
            throw new FluentUpdaterException("Failed opening ftdi", ex);
        }
    }

    /// <summary>
    ///     Init Communication with Target CPU
    /// </summary>
    /// <returns>IFluentUpdater</returns>
    public IFluentUpdater Init(int retry)
    {
        // Restarted after each event, so every Elapsed value is the time since the previous event.
        var stopWatch = Stopwatch.StartNew();

        try
        {
            _upstream.OnNext(new UpdateStatus(UpdateOperationType.Init, 0, retry, stopWatch.Elapsed).AsResult());
            stopWatch.Restart();

            // Holds DTR high with RTS low for 200 ms, then drops DTR and waits 20 ms. The purge
            // comes before INIT so that earlier bytes are not taken as its acknowledgement.
            _fluentFtdi
                .SetDtr(true)
                .SetRts(false);

            Thread.Sleep(200);

            _fluentFtdi
                .SetDtr(false);

            Thread.Sleep(20);

            _fluentFtdi
                .Purge(3);

            _upstream.OnNext(new UpdateStatus(UpdateOperationType.Init, 50, retry, stopWatch.Elapsed).AsResult());
            stopWatch.Restart();

            // INIT goes out as a single byte without a checksum, unlike the commands after it.
            _fluentFtdi
                .CheckReceiveBuffer()
                .Write(CreateCommand(StmCommand.INIT, false))
                .WaitForAcknowledge();

            _upstream.OnNext(new UpdateStatus(UpdateOperationType.Init, 70, retry, stopWatch.Elapsed).AsResult());
            stopWatch.Restart();

            var receiveBuffer = new byte[1];
            uint numOfBytesRead;

            _fluentFtdi
                .CheckReceiveBuffer()
                .Write(CreateCommand(StmCommand.GET))
                .WaitForAcknowledge()
                .Read(receiveBuffer, 1, out numOfBytesRead);

            _upstream.OnNext(new UpdateStatus(UpdateOperationType.Init, 80, retry, stopWatch.Elapsed).AsResult());
            stopWatch.Restart();

            // The reply length is the count byte plus 2, so a count byte of 11 gives the required
            // 13.
            var numOfBytesToRead = receiveBuffer[0] + 2u;
            if (numOfBytesToRead != 13)
                throw new FluentUpdaterException(
                    $"Number of Bytes must be 13 for STM32 on Function Get. Number of Bytes received : {numOfBytesToRead}");

            var receiveBuffer2 = new byte[numOfBytesToRead];
            _fluentFtdi
                .Read(receiveBuffer2, numOfBytesToRead, out numOfBytesRead);

            // The high and low nibbles of the first byte form the version, so 0x31 gives "3.1".
            BootloaderVersion = (receiveBuffer2[0] >> 4) + "." + (receiveBuffer2[0] & 15);
            SupportedCommands = [];
            // Bytes 1 to 11 become command codes; the last of the 13 bytes is not stored.
            for (var i = 1; i < numOfBytesToRead - 1; i++) SupportedCommands.Add((StmCommand)receiveBuffer2[i]);

            if (SupportedCommands.Count == 0) 
                throw new Exception("Cannot find supported Commands. Channel may be locked");

            _upstream.OnNext(new UpdateStatus(UpdateOperationType.Init, 90, retry, stopWatch.Elapsed).AsResult());
            stopWatch.Restart();

            _upstream.OnNext(new UpdateStatus(UpdateOperationType.Init, 100, retry, stopWatch.Elapsed).AsResult());
        }
        catch (Exception ex)
        {
            // Wrapped in the Init-specific type, which FirmwareUpdater reports as NotFound.
            throw new FluentUpdaterInitUpdateException("Init updater failed", ex);
        }
        finally
        {
            stopWatch.Stop();
        }

        return this;
    }

    public IFluentUpdater Erase(int retry)
    {
        try
        {
            if (!SupportedCommands.Contains(StmCommand.EXT_ERASE))
                throw new FluentUpdaterException("StmCommand.EXT_ERASE not supported by Hardware or Hardware not Initialised");

            var stopWatch = Stopwatch.StartNew();
            _upstream.OnNext(new UpdateStatus(UpdateOperationType.Erase, 0, retry, stopWatch.Elapsed).AsResult());
            stopWatch.Restart();

            const int eraseStepPercentage = 14;
            // Erases sectors 0 to 6 one at a time. Progress is (step + 1) * 14, giving 14, 28 …
            // 98, followed by a final 100.
            for (uint step = 0; step <= 6; step++)
            {
                EraseSector(step);
                _upstream.OnNext(new UpdateStatus(UpdateOperationType.Erase,
                    (int)Math.Round((step + 1) * (decimal)eraseStepPercentage, 0), retry, stopWatch.Elapsed).AsResult());
                stopWatch.Restart();
            }

            stopWatch.Stop();
            _upstream.OnNext(new UpdateStatus(UpdateOperationType.Erase, 100, retry, stopWatch.Elapsed).AsResult());
        }
        catch (Exception ex)
        {
            throw new FluentUpdaterException("Erase failed on ERASE", ex);
        }

        return this;
    }

    public IFluentUpdater Write(byte[] firmware, int retry)
    {
        try
        {
            if (!SupportedCommands.Contains(StmCommand.WRITE))
                throw new FluentUpdaterException("StmCommand.WRITE not supported by Hardware or Hardware not Initialised");

            var stopWatch = Stopwatch.StartNew();
            _upstream.OnNext(new UpdateStatus(UpdateOperationType.Write, 0, retry, stopWatch.Elapsed).AsResult());
            stopWatch.Restart();

            uint address = 0x0800_0000;
            var offset = 0;
            var count = firmware.Length;

            var totalSizeOfBuffer = firmware.Length;
            var numberOfBytesWritten = 0;
            var lastPercentageDone = 0;
            // Largest block per WRITE, so a 1000-byte image goes out as 256, 256, 256 and 232
            // bytes.
            const int stm32MaxRw = 256;
            while (count > 0)
            {
                var length = Math.Min(count, stm32MaxRw);
                Write(address, firmware, offset, length);
                count -= length;
                offset += length;
                address += (uint)length;
                numberOfBytesWritten += length;

                // For 1000 bytes this yields 26, 51, 77 and 100. Decimal Math.Round uses banker's
                // rounding, so 2.5 becomes 2.
                var percentDone = (int)Math.Round((decimal)numberOfBytesWritten / totalSizeOfBuffer * 100, 0);

                // Publishes only when the rounded percentage changes, so a large image emits at
                // most one event per percent.
                if (percentDone != lastPercentageDone)
                {
                    _upstream.OnNext(new UpdateStatus(UpdateOperationType.Write, percentDone, retry, stopWatch.Elapsed).AsResult());
                    stopWatch.Restart();
                    lastPercentageDone = percentDone;
                }
            }

            stopWatch.Stop();
            // Sent even when the loop just reported 100, and for an empty image, where the loop
            // never runs.
            _upstream.OnNext(new UpdateStatus(UpdateOperationType.Write, 100, retry, stopWatch.Elapsed).AsResult());
        }
        catch (Exception ex)
        {
            throw new FluentUpdaterException("Write firmware failed on WRITE", ex);
        }

        return this;
    }

    public IFluentUpdater Close()
    {
        _fluentFtdi.PurgeAndClose();
        return this;
    }

    public void Dispose()
    {
        _fluentFtdi.Dispose();
        _upstream.Dispose();
    }

    /// <summary>
    /// One EXT_ERASE exchange for a single sector inside FtdiLock.ReadLock: the command, then five
    /// bytes, with an acknowledgement awaited after each.
    /// </summary>
    private void EraseSector(uint sector)
    {
        FtdiLock.ReadLock(() =>
        {
            _fluentFtdi
                .CheckReceiveBuffer()
                .Write(CreateCommand(StmCommand.EXT_ERASE))
                .WaitForAcknowledge();

            var addressBytesAndCheckSum = new byte[5];
            addressBytesAndCheckSum[0] = 0x00;
            addressBytesAndCheckSum[1] = 0x00;
            addressBytesAndCheckSum[2] = (byte)((sector >> 8) & 0xff);
            addressBytesAndCheckSum[3] = (byte)(sector & 0xff);
            // The ~ cancels ComputeChecksum's 0xff seed, so this byte is the plain XOR of the four
            // before it. For sector 3 the bytes are 00 00 00 03 and the checksum is 0x03.
            addressBytesAndCheckSum[4] = (byte)~ComputeChecksum(addressBytesAndCheckSum, 0, 4);

            _fluentFtdi
                .Write(addressBytesAndCheckSum)
                .WaitForAcknowledge();
        });
    }

    private void Write(uint address, byte[] data, int offset, int length)
    {
        FtdiLock.ReadLock(() =>
        {
            _fluentFtdi
                .CheckReceiveBuffer()
                .Write(CreateCommand(StmCommand.WRITE))
                .WaitForAcknowledge();

            var addressBytesAndCheckSum = new byte[5];
            // The address is sent big-endian, so 0x0800_0000 becomes 08 00 00 00 with checksum
            // 0x08.
            addressBytesAndCheckSum[0] = (byte)((address >> 24) & 0xff);
            addressBytesAndCheckSum[1] = (byte)((address >> 16) & 0xff);
            addressBytesAndCheckSum[2] = (byte)((address >> 8) & 0xff);
            addressBytesAndCheckSum[3] = (byte)(address & 0xff);
            addressBytesAndCheckSum[4] = (byte)~ComputeChecksum(addressBytesAndCheckSum, 0, 4);

            _fluentFtdi
                .Write(addressBytesAndCheckSum)
                .WaitForAcknowledge();

            var reciveBuffer = new byte[1];
            // This byte is sent, not read, and holds length minus 1, so a 256-byte block sends
            // 0xFF.
            reciveBuffer[0] = (byte)(length - 1);

            var sendBuffer = new byte[length];
            Buffer.BlockCopy(data, offset, sendBuffer, 0, length);

            var checksum = new byte[1];
            // Equals the XOR of the length byte and every data byte, since ~ cancels the 0xff
            // seed.
            checksum[0] = (byte)~(ComputeChecksum(data, offset, length) ^ reciveBuffer[0]);

            _fluentFtdi
                .Write(reciveBuffer)
                .Write(sendBuffer)
                .Write(checksum)
                .WaitForAcknowledge();
        });
    }

    /// <summary>
    /// With a checksum, the command byte is followed by its complement, because XOR against the
    /// 0xff seed inverts it: 0x44 is sent as 44 BB.
    /// </summary>
    private static byte[] CreateCommand(StmCommand command, bool includeChecksum = true)
    {
        var commandByte = (byte)command;
        var b = new byte[includeChecksum ? 2 : 1];
        b[0] = commandByte;
        if (includeChecksum) b[1] = ComputeChecksum(b, 0, 1);

        return b;
    }

    /// <summary>
    /// XORs count bytes from offset onto a 0xff seed. Callers that want the plain XOR apply ~ to
    /// the result.
    /// </summary>
    private static byte ComputeChecksum(byte[] data, int offset, int count)
    {
        byte num = 0xff;
        for (var i = offset; i < count + offset; ++i) num ^= data[i];

        return num;
    }
}
