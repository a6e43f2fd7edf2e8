/*
 * Contract for creating a firmware detector from per-run detection settings.
 */
namespace NorraVio.Board.FirmwareDetect;

public interface IFirmwareDetectFactory
{
    IFirmwareDetector Create(FirmwareDetectInput input);
}
