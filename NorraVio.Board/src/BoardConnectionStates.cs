/*
 * Names the states a board connection can be in, including error states.
 */
namespace NorraVio.Board;

public enum BoardConnectionStates
{
    UninitializedHardware,
    CheckFirmware,
    Connecting,
    Initializing,
    Connected,
    Disconnecting,
    Disconnected,
    Error,
    NotFound,
    Detected
}
