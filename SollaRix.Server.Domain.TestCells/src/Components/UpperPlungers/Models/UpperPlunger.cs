/*
 * An upper plunger as stored; unlike the other models its properties have public setters, and it
 * has IsPreAssembled, which its command does not carry.
 */
using SollaRix.Server.Utils.Common.Domains;

namespace SollaRix.Server.Domain.TestCells.Components.UpperPlungers.Models;

public record UpperPlunger : BaseEntity
{
    public string Name { get; set; } = string.Empty;

    public string? PartNumber { get; set; }

    public string? Description { get; set; }

    public Guid? ComponentImageId { get; set; }

    public Guid? MaterialId { get; set; }

    public bool IsPreAssembled { get; set; }
}
