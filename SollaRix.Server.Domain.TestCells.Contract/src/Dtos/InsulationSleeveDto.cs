/*
 * Transfers an insulation sleeve's catalogue data with a pre-assembled flag; Name must be set at
 * construction, and an optional electrode is carried as an id-and-name reference rather than a
 * full electrode record.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Contract.Dtos;

public record InsulationSleeveDto : IServerDto
{
    public Guid Id { get; init; }

    public required string Name { get; init; }

    public string? PartNumber { get; init; }
    
    public string? Description { get; init; }
    
    public Guid? ComponentImageId { get; init; }
    
    public bool IsPreAssembled { get; init; }

    public ElectrodeReferenceDto? Electrode { get; init; }
}
