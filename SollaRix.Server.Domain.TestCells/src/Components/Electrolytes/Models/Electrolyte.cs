/*
 * An electrolyte as stored, with init-only properties and its image referenced by id rather than
 * embedded.
 */
using SollaRix.Server.Utils.Common.Domains;

namespace SollaRix.Server.Domain.TestCells.Components.Electrolytes.Models;

public record Electrolyte : BaseEntity
{
    public string Name { get; init; } = string.Empty;

    public string? PartNumber { get; init; }

    public string? Description { get; init; }

    public Guid? ComponentImageId { get; init; }
}
