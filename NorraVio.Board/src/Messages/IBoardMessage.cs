/*
 * Board message base: the decoder discovers implementations and sets ChannelTag.
 */
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.Messages;

public interface IBoardMessage
{
    ChannelTag ChannelTag { get; set; }
}
