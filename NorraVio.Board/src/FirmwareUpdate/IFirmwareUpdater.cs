/*
 * Contract for a retried firmware update that reports progress as an observable stream.
 */
namespace NorraVio.Board.FirmwareUpdate;

public interface IFirmwareUpdater : IDisposable
{
    IObservable<FirmwareResult<UpdateStatus>> UpdateStatus { get; }
    string FirmwareVersion { get; }
    bool IsFirmwareAvailable { get; }
    Task<FirmwareUpdaterResult> UpdateAsync(int retry);
}
