/*
 * Creates a FluentUpdater from the logger and FTDI wrapper held in the config.
 */
namespace NorraVio.Board.FirmwareUpdate;

public class FluentUpdaterFactory :IFluentUpdaterFactory
{
    public IFluentUpdater Create(FluentUpdaterConfig config)
    {
        return new FluentUpdater(config.Logger, config.FluentFtdi);
    }
}
