using SollaRix.Server.Utils.Common.Domains;

namespace SollaRix.Server.Domain.TestCells.Components.InsulationSleeves.Models;

/// <summary>
/// A sleeve may hold a reference electrode, named by ElectrodeId.
/// </summary>
public record InsulationSleeve : BaseEntity
{
    public string Name { get; init; } = string.Empty;

    public string? PartNumber { get; init; }

    public string? Description { get; init; }

    public Guid? ComponentImageId { get; init; }

    public Guid? ElectrodeId { get; init; }

    public bool IsPreAssembled { get; init; }
}
