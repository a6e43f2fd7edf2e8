using NorraVio.Board;
using NorraVio.Board.Enums;

namespace NorraVio.Hardware.HardwareCommunications;

/// <summary>
/// What a board connection knows of its board now: the state it is in, whether it was started, the
/// board type and the installed firmware version.
/// </summary>
public class UsbConnectionState
{
    public UsbConnectionState(ChannelTag channelTag, string firmwareVersion, BoardTypeEnum boardType)
    {
        ChannelTag = channelTag;
        FirmwareVersion = firmwareVersion;
        BoardType = boardType;
    }

    public ChannelTag ChannelTag { get; }

    public BoardConnectionStates Current { get; set; }

    public bool IsStarted { get; set; }

    public string FirmwareVersion { get; set; }

    public BoardTypeEnum BoardType { get; set; }
}
