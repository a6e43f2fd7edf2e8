/*
 * Checks that the decoder turns a byte frame into a typed board message: the header between the
 * two markers picks the message type, the JSON after the second marker fills its properties, and
 * the result is tagged with the channel. Frames without markers are rejected, and so are headers
 * that match no type.
 */
using System.Text;
using NorraVio.Board.Decoders;
using NorraVio.Board.Messages;
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Tests.Libraries;

public class BoardMessageDecoderTests
{
    private static readonly ChannelTag Channel = new("1-1", "1", "2", 17, "PAM32_V23_A0009 B", "3");

    /// <summary>
    /// Latin1 maps each character to exactly one byte, so the marker characters come out as single
    /// bytes.
    /// </summary>
    private static byte[] Frame(string text) => Encoding.Latin1.GetBytes(text);

    [Fact]
    public void Decodes_the_header_named_message_and_tags_it_with_the_channel()
    {
        var message = new BoardMessageDecoder().ConvertToBoardMessage(
            Frame("noise\x01HardwareInfo\x02{\"FirmwareVersion\":\"12\",\"BoardSN\":\"A7\"}"), Channel);

        var info = Assert.IsType<HardwareInfoMessage>(message);
        Assert.Equal("12", info.FirmwareVersion);
        Assert.Equal("A7", info.BoardSN);
        Assert.Same(Channel, info.ChannelTag);

        // Only the last "Message" is cut from a type name, so the header "IdleMessage" is known.
        Assert.IsType<IdleMessageMessage>(new BoardMessageDecoder().ConvertToBoardMessage(Frame("\x01IdleMessage\x02{}"), Channel));
    }

    [Fact]
    public void Rejects_frames_without_markers_and_unknown_headers()
    {
        var decoder = new BoardMessageDecoder();

        // Without markers the decoder throws a plain Exception, while an unknown header throws
        // NotSupportedException.
        Assert.Throws<Exception>(() => decoder.ConvertToBoardMessage(Frame("HardwareInfo{}"), Channel));
        Assert.Throws<NotSupportedException>(() => decoder.ConvertToBoardMessage(Frame("\x01NoSuchThing\x02{}"), Channel));
    }
}
