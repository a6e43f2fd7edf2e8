/*
 * A lower plunger as stored, with init-only properties; it also has IsPreAssembled, which the
 * create-or-update command does not carry.
 */
using SollaRix.Server.Utils.Common.Domains;

namespace SollaRix.Server.Domain.TestCells.Components.LowerPlungers.Models;

public record LowerPlunger : BaseEntity
{
    public string Name { get; init; } = string.Empty;

    public string? PartNumber { get; init; }

    public string? Description { get; init; }

    public Guid? ComponentImageId { get; init; }

    public Guid? MaterialId { get; init; }

    public bool IsPreAssembled { get; init; }

    public int? ControlHeight { get; init; }
}
