using NorraVio.Infrastructure.Pipeline;

namespace NorraVio.Infrastructure.Messages;


/// <summary>
/// Signals that the process is now running normal operations and is beyond the start-up phase
/// </summary>
public sealed record InitCompletedMessage : IPipelineMessage
{
    /// <summary>
    /// message id
    /// </summary>
    public Guid EventId
    {
        // With no ctor, EventId and Created stay at their defaults unless the sender sets them.
        get;
        set;
    }

    /// <summary>
    /// timestamp of message creation
    /// </summary>
    public DateTimeOffset Created
    {
        get;
        set;
    }
}
