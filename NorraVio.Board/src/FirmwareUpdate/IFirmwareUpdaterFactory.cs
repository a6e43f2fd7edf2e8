/*
 * Contract for creating a firmware updater from its input settings.
 */
namespace NorraVio.Board.FirmwareUpdate;

public interface IFirmwareUpdaterFactory
{
    IFirmwareUpdater Create(FirmwareUpdaterInput input);
}
