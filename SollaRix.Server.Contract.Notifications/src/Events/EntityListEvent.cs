namespace SollaRix.Server.Contract.Notifications.Events;

/// <summary>
/// What a list subscriber receives: the whole list (Set with its Order and TotalCount) or the
/// difference to what it got before (Added, Removed, Updated). Parts that do not apply stay null.
/// </summary>
public class EntityListEvent
{
    /// <summary>
    /// Type name of the values, or of the patch when Updated carries a patch.
    /// </summary>
    public string? ValueType { get; set; }

    public EntityListEventItem[]? Set { get; set; }

    public EntityListEventItem[]? Added { get; set; }

    public EntityListEventItem[]? Updated { get; set; }

    public EntityListEventRemoved[]? Removed { get; set; }

    public Guid[]? Order { get; set; }

    public long? TotalCount { get; set; }

    public long ServerDurationMilliseconds { get; set; }

    /// <summary>
    /// Counts up by one per event sent on a subscription.
    /// </summary>
    public long SubscriptionMessageIndex { get; set; }
}

/// <summary>
/// One entity of an event; Connected maps the entity types it refers to onto their ids, so an
/// update of those entities also updates this one.
/// </summary>
public class EntityListEventItem
{
    public required string EntityType { get; init; }

    public required Guid EntityId { get; init; }

    public object? Value { get; init; }

    public IDictionary<string, ISet<Guid>>? Connected { get; init; }
}

public record EntityListEventRemoved(string EntityType, Guid EntityId);
