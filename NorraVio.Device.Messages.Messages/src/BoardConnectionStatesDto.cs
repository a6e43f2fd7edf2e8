/*
 * Lists the states a board connection can report, numbered implicitly from zero in declared order.
 */
namespace NorraVio.Device.Messages.Messages;

public enum BoardConnectionStatesDto {
    UninitializedHardware,
    CheckFirmware,
    Connecting,
    Initializing,
    Connected,
    Disconnecting,
    Disconnected,
    Error,
    NotFound,
    Detected,
}
