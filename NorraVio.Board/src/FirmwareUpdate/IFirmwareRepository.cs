/*
 * Supplies the firmware image and its version when one is available.
 */
namespace NorraVio.Board.FirmwareUpdate;

public interface IFirmwareRepository
{
    bool IsFirmwareAvailable { get; }
    byte[] Firmware { get; }
    string FirmwareVersion { get; }
}
