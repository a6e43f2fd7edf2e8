/*
 * Carries the channel tag whose LocationId is used to open the device.
 */
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.FirmwareUpdate;

public class FirmwareUpdaterInput(ChannelTag id)
{
    public ChannelTag Id { get; } = id;
}
