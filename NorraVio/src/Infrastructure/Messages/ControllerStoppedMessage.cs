/*
 * Pipeline message announcing a controller stop. It carries only an event id and a creation time.
 */
using System;
using NorraVio.Infrastructure.Pipeline;

namespace NorraVio.Infrastructure.Messages;

public sealed record ControllerStoppedMessage():IPipelineMessage
{
    /// <summary>
    /// Both values are produced fresh for each constructed instance.
    /// </summary>
    public Guid EventId { get; set; }= Guid.NewGuid();

    public DateTimeOffset Created { get; set; }= DateTimeOffset.Now;
}
