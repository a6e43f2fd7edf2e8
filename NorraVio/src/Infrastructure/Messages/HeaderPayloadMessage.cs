using NorraVio.Infrastructure.Pipeline;

namespace NorraVio.Infrastructure.Messages;

/// <summary>
/// Message with two string values
/// </summary>
public sealed record HeaderPayloadMessage : IPipelineMessage
{
    /// <summary>
    /// The Header of a update message
    /// </summary>
    public string Header { get; set; }

    /// <summary>
    /// The Payload of the update message
    /// </summary>
    public string Payload { get; set; }

    /// <summary>
    /// Guid of the message
    /// </summary>
    public Guid EventId { get; set; }

    /// <summary>
    /// Creation date iof the message
    /// </summary>
    public DateTimeOffset Created { get; set; }

    /// <summary>
    /// default ctor
    /// </summary>
    public HeaderPayloadMessage()
    {
        // Strings start empty rather than null, so both can be read right after construction
        // without a null check.
        Header = string.Empty;
        Payload = string.Empty;
        // Each new instance gets its own id and local-time stamp; a with-expression copy keeps the
        // source's EventId and Created.
        EventId = Guid.NewGuid();
        Created = DateTimeOffset.Now;
    }
}
