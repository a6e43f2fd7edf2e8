/*
 * Common header for stream events: correlation id, event id, creation time and the owning stream
 * id.
 */
namespace SollaRix.Server.Contract.Infrastructure.Streams.Events;

public class StreamBase : IStreamEvent
{
    public Guid CorrelationId { get; set; }

    public Guid EventId { get; set; }
    
    public DateTimeOffset Created { get; set; }

    public Guid StreamId { get; set; }
}
