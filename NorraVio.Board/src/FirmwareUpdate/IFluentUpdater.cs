/*
 * Chainable update steps that return the updater itself: open by location id, init, erase, write
 * and close, with retries and progress.
 */
namespace NorraVio.Board.FirmwareUpdate;

public interface IFluentUpdater : IDisposable
{
    IObservable<FirmwareResult<UpdateStatus>> UpdateStatus { get; }
    List<StmCommand> SupportedCommands { get; }
    string BootloaderVersion { get; }
    IFluentUpdater Open(uint locationId, int retry);
    IFluentUpdater Init(int retry);
    IFluentUpdater Erase(int retry);
    IFluentUpdater Write(byte[] firmware, int retry);
    IFluentUpdater Close();
}
