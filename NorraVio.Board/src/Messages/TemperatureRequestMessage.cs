/*
 * Board message carrying a temperature, an optional maximum slope and wait, plus time, count and
 * channel fields.
 */
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.Messages;

public class TemperatureRequestMessage : IBoardMessage
{
    public string? Time { get; set; }
    public string? MsgCount { get; set; }
    public double Temperature { get; set; }
    public double? MaximumSlope { get; set; }
    public double? Wait { get; set; }
    public ChannelTag? ChannelTag { get; set; }
}
