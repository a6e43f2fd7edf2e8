/*
 * Names the commands that drive a firmware detection run, including abort and reset.
 */
namespace NorraVio.Board.FirmwareDetect;

public enum FirmwareDetectCommands
{
    Start,
    Detect,
    Finish,
    Abort,
    Error,
    Reset
}
