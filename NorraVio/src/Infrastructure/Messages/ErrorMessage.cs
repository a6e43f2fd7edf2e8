using NorraVio.Infrastructure.Pipeline;

namespace NorraVio.Infrastructure.Messages;


/// <summary>
/// Distibuted via the event bus to broadcast error messages to various consumers
/// </summary>
public sealed record ErrorMessage : IPipelineMessage
{
    /// <summary>
    /// The name / error text of the error message
    /// </summary>
    public string MessageName
    {
        get;
        set;
    }

    /// <summary>
    /// The unique ID of the error message
    /// </summary>
    public Guid EventId
    {
        // The ctor leaves EventId and Created at Guid.Empty and default(DateTimeOffset) unless the
        // sender assigns them.
        get;
        set;
    }

    /// <summary>
    /// Timestamp at which the message was created
    /// </summary>
    public DateTimeOffset Created
    {
        get;
        set;
    }
    /// <summary>
    /// default ctor
    /// </summary>
    public ErrorMessage()
    {
        // Only MessageName gets a value, empty rather than null.
        MessageName = string.Empty;
    }
}
