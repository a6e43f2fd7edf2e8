using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Contract.Infrastructure;

/// <summary>
/// Base of the aggregates' events. The aggregate stamps identification, version, correlation,
/// creation time and event id when the event is added (see AggregateCommandContext.AddEvent);
/// AggregateId is read from the identification.
/// </summary>
public abstract class EventBase : IAggregateEvent
{
    public Guid EventId { get; set; }

    public DateTimeOffset Created { get; set; }

    public long VersionNumber { get; set; }

    public Guid CorrelationId { get; set; }

    public bool IgnoreConcurrency { get; set; }

    public AggregateIdentification Identification { get; set; } = new();

    /// <summary>
    /// Empty until the event has an identification.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public Guid AggregateId => Identification?.AggregateId ?? Guid.Empty;
}
