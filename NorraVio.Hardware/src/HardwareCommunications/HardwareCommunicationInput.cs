/*
 * Per-connection settings: the channel tag, plus the loop's idle sleep in milliseconds, 10 by
 * default.
 */
namespace NorraVio.Hardware.HardwareCommunications;

public class HardwareCommunicationInput
{
    public int ProcessCycleWait { get; set; } = 10;

    public HardwareCommunicationInput(ChannelTag channelTag)
    {
        ChannelTag = channelTag;
    }

    public ChannelTag ChannelTag { get; }
}
