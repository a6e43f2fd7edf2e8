/*
 * Outcome of a firmware update run, with a separate not-found result.
 */
namespace NorraVio.Board.FirmwareUpdate;

public enum FirmwareUpdaterResult
{
    Success,
    Failed,
    NotFound
}
