using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board;

/// <summary>
/// The channel a board connection drives and how long it may stay silent before the heartbeat
/// resets the board.
/// </summary>
public class BoardConnectionInput
{
    public BoardConnectionInput(ChannelTag channelTag, TimeSpan heartbeatInterval)
    {
        ChannelTag = channelTag;
        HeartbeatInterval = heartbeatInterval;
    }

    public ChannelTag ChannelTag { get; }

    public TimeSpan HeartbeatInterval { get; }
}
