/*
 * Announces a new limit on a composer step. MessagePack writes it as a map keyed by property
 * names, so renaming a property changes the wire format.
 */
using MessagePack;

namespace SollaRix.Server.Contract.Notification.SignalR.Composer;

[MessagePackObject(keyAsPropertyName: true)]
public record LimitCreatedMessage : IConcurrentSignalRMessage
{
    public Guid ComposerId { get; init; }
    public Guid ComposerStepId { get; init; }
    public Guid LimitId { get; init; }
    public Guid FieldId { get; init; }
    public double Value { get; init; }
    public int SiPrefix { get; init; }
    public int Operator { get; init; }
}
