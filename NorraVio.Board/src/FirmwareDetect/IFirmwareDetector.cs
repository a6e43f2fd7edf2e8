namespace NorraVio.Board.FirmwareDetect;

public interface IFirmwareDetector : IAsyncDisposable
{
    /// <summary>
    /// Returns the firmware version which is installed 
    /// </summary>
    Task<int?> DetectInstalledVersionAsync(TimeSpan timeout);

    /// <summary>
    /// Returns the version held in the repository, or null when none is available.
    /// </summary>
    Task<int?> DetectAvailableVersionAsync();
}
