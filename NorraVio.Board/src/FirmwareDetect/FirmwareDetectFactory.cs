/*
 * Builds a new firmware detector per call. The logger, hardware communication and firmware
 * repository factories are invoked each time, while every detector gets the same message decoder.
 */
using NorraVio.Board.Decoders;
using NorraVio.Board.FirmwareUpdate;
using NorraVio.Hardware.HardwareCommunications;
using Microsoft.Extensions.Logging;

namespace NorraVio.Board.FirmwareDetect;

public class FirmwareDetectFactory : IFirmwareDetectFactory
{
    private readonly IBoardMessageDecoder _boardMessageDecoder;
    /// <summary>
    /// These are held as factories so each detector gets its own logger, hardware factory and
    /// repository.
    /// </summary>
    private readonly Func<IFirmwareRepository> _firmwareRepositoryFactory;
    private readonly Func<IHardwareCommunicationFactory> _hardwareFactory;
    private readonly Func<ILogger<FirmwareDetector>> _loggerFactory;

    public FirmwareDetectFactory(Func<ILogger<FirmwareDetector>> loggerFactory,
        Func<IHardwareCommunicationFactory> hardwareFactory, Func<IFirmwareRepository> firmwareRepositoryFactory,
        IBoardMessageDecoder boardMessageDecoder)
    {
        _loggerFactory = loggerFactory;
        _hardwareFactory = hardwareFactory;
        _firmwareRepositoryFactory = firmwareRepositoryFactory;
        _boardMessageDecoder = boardMessageDecoder;
    }

    public IFirmwareDetector Create(FirmwareDetectInput input)
    {
        // Because the decoder is shared, its cached header-to-type map is built once for all
        // detectors.
        return new FirmwareDetector(_loggerFactory(), _hardwareFactory(), _firmwareRepositoryFactory(),
            _boardMessageDecoder, input);
    }
}
