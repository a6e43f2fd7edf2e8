/*
 * Board message carrying a text and its severity, plus time, message count and channel fields.
 */
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.Messages;

public class TextMessageMessage : IBoardMessage
{
    public string? Time { get; set; }
    public string? MsgCount { get; set; }
    public string? Severity { get; set; }
    public string? Message { get; set; }
    public ChannelTag? ChannelTag { get; set; }
}
