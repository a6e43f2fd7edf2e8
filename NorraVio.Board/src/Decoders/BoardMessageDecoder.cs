/*
 * Turns a raw frame from a hardware channel into a typed board message. The bytes are decoded with
 * the board encoding. The text between the last start-of-header mark and the last start-of-data
 * mark becomes the header, and everything after that start-of-data mark becomes the payload. The
 * header names the message type, the payload is deserialized into it, and the result is tagged
 * with the channel it came from. The header-to-type map is built by reflection on first use and
 * kept for the decoder's lifetime.
 */
using System.Reflection;
using NorraVio.Board.Messages;
using NorraVio.Core.Extensions;
using NorraVio.Core.Settings;
using NorraVio.Core.Serialization;
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.Decoders;

public class BoardMessageDecoder : IBoardMessageDecoder
{
    /// <summary>
    /// These are the control characters SOH and STX.
    /// </summary>
    private const char StartOfHeader = '\x01';
    private const char StartOfData = '\x02';

    private IDictionary<string, Type>? _messageTypeMapping;

    public IBoardMessage ConvertToBoardMessage(ReadOnlySpan<byte> data, ChannelTag channelTag)
    {
        var payloadMessage = ConvertToHeaderPayloadMessage(data);
        var boardMessage = ConvertToBoardMessage(payloadMessage);
        boardMessage.ChannelTag = channelTag;
        return boardMessage;
    }

    private HeaderPayloadMessage ConvertToHeaderPayloadMessage(ReadOnlySpan<byte> data)
    {
        Span<char> stringSpan = stackalloc char[BoardEncoding.Encoding.GetCharCount(data)];
        BoardEncoding.Encoding.GetChars(data, stringSpan);
        // The last marks are used, so anything earlier in the buffer is ignored. For example, with
        // \x01HardwareInfo\x02{...} the header is HardwareInfo and the payload is {...}.
        var headerStartIndex = stringSpan.LastIndexOf(StartOfHeader);
        if (headerStartIndex == -1)
            throw new Exception($"Not a valid message '{(ReadOnlySpan<char>)stringSpan}'");

        var dataStartIndex = stringSpan.LastIndexOf(StartOfData);
        if (dataStartIndex == -1)
            throw new Exception($"Not a valid message '{(ReadOnlySpan<char>)stringSpan}'");

        return new HeaderPayloadMessage
        {
            Header = new string(stringSpan.Slice(headerStartIndex + 1, dataStartIndex - headerStartIndex - 1)),
            Payload = new string(stringSpan.Slice(dataStartIndex + 1))
        };
    }

    private IBoardMessage ConvertToBoardMessage(HeaderPayloadMessage message)
    {
        ResolveTypes();

        // An unknown header ends in NotSupportedException. A known header whose payload won't
        // deserialize is rethrown with the header named.
        if (_messageTypeMapping!.TryGetValue(message.Header, out var targetType))
            try
            {
                return (IBoardMessage)message.Payload.Deserialize(targetType);
            }
            catch (Exception e)
            {
                throw new Exception("Board message type " + message.Header + " could not be converted", e);
            }
        throw new NotSupportedException("Payload type is unknown " + message.Header);
    }

    private void ResolveTypes()
    {
        // The map is built once, and later calls reuse it.
        if (_messageTypeMapping != null)
            return;

        // Keys are type names without a trailing "Message", for example "HardwareInfo" for
        // HardwareInfoMessage. Two types that end up with the same key make ToDictionary throw,
        // and assemblies loaded after the first call are never included. Dynamic assemblies are left
        // out: one that is emitting a type meanwhile (MessagePack's resolvers do) makes GetTypes throw.
        var supportedTypes = AppDomain.CurrentDomain
            .GetAssemblies()
            .Where(s => !s.IsDynamic)
            .SelectMany(s => s.GetTypes())
            .Where(i => i.IsAssignableTo(typeof(IBoardMessage)))
            .OrderBy(i => i.Name)
            .ToList();

        _messageTypeMapping = supportedTypes
            .ToDictionary(i => i.Name.TrimEnd("Message"), i => i);
    }
}
