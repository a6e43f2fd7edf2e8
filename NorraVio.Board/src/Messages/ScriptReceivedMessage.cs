/*
 * Board message with no payload: just a timestamp, a message count and a channel tag.
 */
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.Messages;

public class ScriptReceivedMessage : IBoardMessage
{
    public string Time { get; set; }
    public string MsgCount { get; set; }
    public ChannelTag ChannelTag { get; set; }
}
