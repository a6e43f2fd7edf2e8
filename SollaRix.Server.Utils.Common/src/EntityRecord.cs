using SollaRix.Server.Utils.Common.Domains;

namespace SollaRix.Server.Utils.Common;

/// <summary>
/// One stored row of an entity table: id and version columns and the entity itself as JSON text.
/// </summary>
public record EntityRecord<T> where T : BaseEntity
{
    public Guid Id { get; set; }

    public int Version { get; set; }

    public string Value { get; set; } = string.Empty;
}
