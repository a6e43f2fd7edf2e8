/*
 * Board connection states with fixed integer values 0 to 9, so each state keeps its number when
 * serialized.
 */
namespace NorraVio.Device.Messages.Controllers
{
    public enum BoardConnectionStatesDto
    {
        UninitializedHardware = 0,
        CheckFirmware = 1,
        Connecting = 2,
        Initializing = 3,
        Connected = 4,
        Disconnecting = 5,
        Disconnected = 6,
        Error = 7,
        NotFound = 8,
        Detected = 9,
    }

}
