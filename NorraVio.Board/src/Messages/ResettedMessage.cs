/*
 * Board message carrying only a timestamp string, a message count string and a channel tag.
 */
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.Messages;

public class ResettedMessage : IBoardMessage
{
    public string Time { get; set; }
    public string MsgCount { get; set; }
    public ChannelTag ChannelTag { get; set; }
}
