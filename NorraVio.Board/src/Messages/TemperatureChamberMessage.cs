/*
 * Board message carrying a temperature reading for a channel.
 */
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.Messages;

public class TemperatureChamberMessage : IBoardMessage
{
    public required string Time { get; set; }
    public required string MsgCount { get; set; }
    /// <summary>
    /// `required` forces object initializers to set this property, but null is still allowed.
    /// </summary>
    public required double? Temperature { get; set; }
    public ChannelTag ChannelTag { get; set; }
}
