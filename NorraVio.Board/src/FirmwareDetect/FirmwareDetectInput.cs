/*
 * Holds the channel to probe and the retry limits for one firmware detection run.
 */
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.FirmwareDetect;

public class FirmwareDetectInput
{
    public FirmwareDetectInput(ChannelTag channelTag)
    {
        ChannelTag = channelTag;
    }

    public ChannelTag ChannelTag { get; }

    public int MaxSendHardwareInfoCounter { get; set; } = 5;
    public int MaxResetCounter { get; set; } = 2;
    /// <summary>
    /// The defaults allow up to 2 × 5 hardware info requests, 1.5 s apart.
    /// </summary>
    public int MillisecondsDelayHardwareInfo { get; set; } = 1500;
}
