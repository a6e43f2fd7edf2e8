/*
 * Entity record describing a sealing ring by part number, name, description and image id.
 */
using SollaRix.Server.Utils.Common.Domains;

namespace SollaRix.Server.Domain.TestCells.Components.SealingRings.Models;

public record SealingRing : BaseEntity
{
    public string? PartNumber { get; init; }
    public string? Name { get; init; }
    public string? Description { get; init; }
    /// <summary>
    /// Only property changeable after creation; the others are init-only.
    /// </summary>
    public Guid? ComponentImageId { get; set; }
}
