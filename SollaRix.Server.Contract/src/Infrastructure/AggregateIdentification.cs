namespace SollaRix.Server.Contract.Infrastructure;

/// <summary>
/// Names the aggregate an event belongs to: its id and its type name (the aggregate's class name,
/// or the event store's lower-case stream prefix). Compared by value.
/// </summary>
public record AggregateIdentification
{
    public AggregateIdentification()
    {
        TypeName = string.Empty;
    }

    public AggregateIdentification(Guid aggregateId, string typeName)
    {
        AggregateId = aggregateId;
        TypeName = typeName;
    }

    public Guid AggregateId { get; set; }

    public string TypeName { get; set; }
}
