/*
 * Pipeline message announcing a controller start. Its EventId and timestamp are generated for each
 * instance.
 */
using System;
using NorraVio.Infrastructure.Pipeline;

namespace NorraVio.Infrastructure.Messages;

public sealed record ControllerStartedMessage(): IPipelineMessage
{
    /// <summary>
    /// Guid.Empty unless the creator assigns it.
    /// </summary>
    public Guid StartId { get; set; }
    public Guid EventId { get; set; } = Guid.NewGuid();

    public DateTimeOffset Created { get; set; } = DateTimeOffset.Now;
}
