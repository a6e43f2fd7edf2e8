/*
 * Turns raw bytes from the hardware into header/payload messages. The bytes are read as ASCII and
 * split into frames of the form StartOfHeader, header, StartOfData, payload, EndOfData. A frame
 * that arrives split across reads is held in _tmpBuffer until its EndOfData arrives. Decoded
 * frames are forwarded in order to the inner handler from this handler's single queue loop, and
 * any message that is not raw bytes is forwarded unchanged.
 */
using System.Collections.Immutable;
using System.Text;
using NorraVio.Infrastructure;
using NorraVio.Infrastructure.Messages;
using NorraVio.Infrastructure.Pipeline;

namespace NorraVio.Device.Pipeline;

public class DecodeDecorator : HandlerBase, IHandleMessage
{
    private const char StartOfHeader = '\x01';
    private const char StartOfData = '\x02';
    private const char EndOfData = '\x03';
    private readonly ILogger<DecodeDecorator> _logger;
    private readonly IHandleMessage _inner;
    /// <summary>
    /// Holds the unterminated tail of earlier chunks between calls. It is read and written only
    /// from the queue loop, through ParseData.
    /// </summary>
    private string _tmpBuffer = string.Empty;

    public DecodeDecorator(ILogger<DecodeDecorator> logger, IHandleMessage inner) : base(logger)
    {
        _logger = logger;
        _inner = inner;
    }

    /// <summary>
    /// Example: a chunk holding StartOfHeader, "A", StartOfData, "xy" has no EndOfData, so it is
    /// stored whole. A next chunk "z", EndOfData completes the frame as header A with payload xyz.
    /// Any text after that EndOfData becomes the new buffer.
    /// </summary>
    private IEnumerable<HeaderPayloadMessage> ParseData(ReadOnlySpan<char> data)
    {
        var result = new List<HeaderPayloadMessage>();
        if (data.IsEmpty) return result;
        var index = data.IndexOf(EndOfData);
        while (index != -1)
        {
            var message = data[..index];
            data = data[(index + 1)..];

            HeaderPayloadMessage m;
            if (_tmpBuffer == string.Empty)
                m = ToMessageReceived(message);
            else
                m = ToMessageReceived((_tmpBuffer + message.ToString()).AsSpan());

            if (m != null) result.Add(m);
            _tmpBuffer = string.Empty;

            index = data.IndexOf(EndOfData);
        }

        // Text after the last EndOfData waits here for the next chunk.
        if (!data.IsEmpty) _tmpBuffer += new string(data);

        return result;
    }

    private HeaderPayloadMessage ToMessageReceived(ReadOnlySpan<char> message)
    {
        // Because LastIndexOf is used, anything before the final StartOfHeader in a frame is
        // discarded. A frame with no StartOfHeader, or whose StartOfData is missing or comes
        // before it, returns null and is dropped.
        var index = message.LastIndexOf(StartOfHeader);
        if (index == -1) return null;
        var indexOfData = message.LastIndexOf(StartOfData);
        if (indexOfData < index) return null;

        var result = new HeaderPayloadMessage
        {
            Header = new string(message.Slice(index + 1, indexOfData - index - 1)),
            Payload = new string(message[(indexOfData + 1)..])
        };

        return result;
    }

    protected override async Task ProcessMessageAsync(IPipelineMessage message)
    {
        if (message is ByteArrayMessage byteArrayMessage)
        {
            // Encoding.ASCII replaces each byte above 0x7F with '?'.
            var messages = ParseData(Encoding.ASCII.GetChars(byteArrayMessage.DataFromHardware.ToArray()));
            foreach (var hpm in messages)
            {
                _logger.LogDebug("LocId({LocId}) -> Received Message. Message:{@Message}", byteArrayMessage.LocId,
                    hpm);
                await _inner.AppendToQueueAsync(hpm).ConfigureAwait(false);
            }
        }
        else
        {
            _logger.LogTrace("No ByteArray Message received. Message : {@Message}", message);
            await _inner.AppendToQueueAsync(message).ConfigureAwait(false);
        }
    }

    protected override Task ProcessCompleteAsync()
    {
        return _inner.StopAsync();
    }

    public Task StartAsync(ConnectionId connectionId)
    {
        return Task.WhenAll(StartProcessingAsync(connectionId), _inner.StartAsync(connectionId));
    }

    public async Task AppendToQueueAsync(IPipelineMessage message)
    {
        // Only this handler's queue is fed here. The inner handler sees the decoded messages,
        // never the raw bytes.
        await AppendMessageAsync(message).ConfigureAwait(false);
    }

    public Task StopAsync()
    {
        Complete();
        return Task.CompletedTask;
    }
}
