/*
 * Result describing a produced file for download: its file name, path and size.
 */
namespace SollaRix.Server.BackgroundOperations;

public class DownloadBackgroundOperationResult : BackgroundOperationResult
{
    public required string FileName { get; init; }
    public required string FilePath { get; init; }
    public required long FileSize { get; init; }
}
