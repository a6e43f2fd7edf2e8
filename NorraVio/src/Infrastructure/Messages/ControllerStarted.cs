/*
 * Pipeline message with no initializers, unlike the other messages here.
 */
using System;
using System.Threading.Channels;
using NorraVio.Infrastructure.Pipeline;

namespace NorraVio.Infrastructure.Messages;

public sealed record ControllerStarted:IPipelineMessage
{
    /// <summary>
    /// Guid.Empty and default DateTimeOffset unless the creator sets them.
    /// </summary>
    public Guid EventId { get; set; }

    public DateTimeOffset Created { get; set; }
}
