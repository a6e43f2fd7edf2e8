using NorraVio.Infrastructure.Pipeline;

namespace NorraVio.Infrastructure.Messages;


/// <summary>
/// Holds the current position in the raw EL data input stream.
/// </summary>
public sealed record PositionInStreamMessage : IPipelineMessage
{
    /// <summary>
    /// The ID of the message
    /// </summary>
    public Guid EventId { get; set; }

    /// <summary>
    /// DateTime of message creation
    /// </summary>
    public DateTimeOffset Created { get; set; }

    /// <summary>
    /// The position in the input byte stream and thus number of bytes read since the start of the process
    /// </summary>
    public ulong PositionInStream { get; set; }

    /// <summary>
    /// default ctor - only used in test methods to instantiate specific versions
    /// </summary>
    public PositionInStreamMessage()
    {
        // PositionInStream starts at 0. A with-expression copy keeps this EventId and Created
        // rather than drawing new ones.
        EventId = Guid.NewGuid();
        Created = DateTimeOffset.Now;
    }
}
