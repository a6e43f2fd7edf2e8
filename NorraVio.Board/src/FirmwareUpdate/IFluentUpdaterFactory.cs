/*
 * Contract for creating a chainable firmware updater from its configuration.
 */
namespace NorraVio.Board.FirmwareUpdate;

public interface IFluentUpdaterFactory
{
    IFluentUpdater Create(FluentUpdaterConfig config);
}
