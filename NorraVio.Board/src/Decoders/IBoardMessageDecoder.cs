/*
 * Contract for decoding one raw frame into a board message tagged with its channel.
 */
using NorraVio.Board.Messages;
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.Decoders;

public interface IBoardMessageDecoder
{
    IBoardMessage ConvertToBoardMessage(ReadOnlySpan<byte> data, ChannelTag channelTag);
}
