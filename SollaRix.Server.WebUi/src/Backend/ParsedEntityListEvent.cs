/*
 * Defines the record shapes for a change event on an entity list, grouping items into set, added,
 * updated and removed arrays with optional ordering and total count, serialized with
 * System.Text.Json.
 */
using System.Text.Json.Serialization;

namespace SollaRix.Server.WebUi.Backend;

public record ParsedEntityListEvent {
    /// <summary>
    /// Excluded from serialization, so the value type stays available to server code but never
    /// appears in the JSON payload.
    /// </summary>
    [JsonIgnore]
    public required Type ValueType { get; set; }

    public required ParsedEntityListEventItem[] Set { get; set; }
    public required ParsedEntityListEventItem[] Added { get; set; }
    public required ParsedEntityListEventItem[] Updated { get; set; }
    public required ParsedEntityListEventRemoved[] Removed { get; set; }

    public Guid[]? Order { get; set; }

    public long? TotalCount { get; set; }

    public required long ServerProcessingMilliseconds { get; set; }
}

public record ParsedEntityListEventItem(Guid EntityId, object Value);

public record ParsedEntityListEventRemoved(string EntityType, Guid EntityId);
