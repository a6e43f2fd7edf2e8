/*
 * Builds the connection object for a board channel, either a hardware-backed BoardConnection or a
 * SimulatedBoardConnection. Both paths wrap the channel tag and the configured heartbeat interval
 * in a BoardConnectionInput. For a hardware connection, the communication, firmware-detector and
 * firmware-updater factory delegates are invoked on each Create call. The decoder and logger held
 * in fields are passed to every connection this factory makes.
 */
using NorraVio.Board;
using NorraVio.Board.Decoders;
using NorraVio.Board.Enums;
using NorraVio.Board.FirmwareDetect;
using NorraVio.Board.FirmwareUpdate;
using NorraVio.Hardware.HardwareCommunications;
using NorraVio.Settings;
using NorraVio.Worker;
using NorraVio.Worker.Settings;
using Microsoft.Extensions.Logging;


namespace NorraVio.Device.Connections.Usb;

public class BoardConnectionFactory : IBoardConnectionFactory
{
    /// <summary>
    /// One decoder instance, received at construction, is handed to every hardware connection
    /// created here.
    /// </summary>
    private readonly IBoardMessageDecoder _boardMessageDecoder;
    /// <summary>
    /// Held as a delegate rather than a resolved instance, so a fresh lookup happens for each
    /// connection created.
    /// </summary>
    private readonly Func<IFirmwareDetectFactory> _firmwareDetectorFactory;
    private readonly Func<IFirmwareUpdaterFactory> _firmwareUpdaterFactory;
    private readonly Func<IHardwareCommunicationFactory> _hardwareCommunicationFactory;
    private readonly HeartbeatSettings _heartbeatSettings;
    private readonly ISimulatedBoardSettings _simulatedBoardSettings;
    private readonly ILogger<BoardConnection> _logger;
    /// <summary>
    /// Invoked once per CreateSimulated call to obtain the simulated connection's logger.
    /// </summary>
    private readonly Func<ILogger<SimulatedBoardConnection>> _simulatedBoardLogger;

    public BoardConnectionFactory(
        ILogger<BoardConnection> logger,
        Func<IFirmwareDetectFactory> firmwareDetectorFactory,
        Func<IHardwareCommunicationFactory> hardwareCommunicationFactory,
        Func<IFirmwareUpdaterFactory> firmwareUpdaterFactory,
        IBoardMessageDecoder boardMessageDecoder,
        HeartbeatSettings heartbeatSettings,
        ISimulatedBoardSettings simulatedBoardSettings, 
        Func<ILogger<SimulatedBoardConnection>> simulatedBoardLogger)
    {
        _logger = logger;
        _firmwareDetectorFactory = firmwareDetectorFactory;
        _hardwareCommunicationFactory = hardwareCommunicationFactory;
        _firmwareUpdaterFactory = firmwareUpdaterFactory;
        _heartbeatSettings = heartbeatSettings;
        _simulatedBoardSettings = simulatedBoardSettings;
        _simulatedBoardLogger = simulatedBoardLogger;
        _boardMessageDecoder = boardMessageDecoder;
    }

    public IBoardConnection Create(ChannelTag id)
    {
        // The heartbeat interval is read from settings on every call, so each connection gets the
        // value current at creation time.
        var input = new BoardConnectionInput(id, _heartbeatSettings.HeartbeatInterval);
        return new BoardConnection(
            input,
            _logger,
            _hardwareCommunicationFactory.Invoke(),
            _firmwareDetectorFactory.Invoke(),
            _boardMessageDecoder,
            _firmwareUpdaterFactory.Invoke());
    }

    public IBoardConnection CreateSimulated(ChannelTag id)
    {
        var input = new BoardConnectionInput(id, _heartbeatSettings.HeartbeatInterval);

        // The simulated path passes no communication, firmware-detection or firmware-updater
        // objects. Its State is preset with the channel tag, an empty string and
        // BoardTypeEnum.Simulated, and ChannelTag is set alongside Input.
        return new SimulatedBoardConnection(
            _simulatedBoardSettings,
            _simulatedBoardLogger.Invoke())
        {
            Input = input, State = new UsbConnectionState(input.ChannelTag, string.Empty, BoardTypeEnum.Simulated),
            ChannelTag = id
        };
    }
}
