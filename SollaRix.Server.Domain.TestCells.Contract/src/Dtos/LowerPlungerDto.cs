/*
 * Carries a lower plunger's data as a server DTO, with its material given by id and optional name
 * instead of a full MaterialDto.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Contract.Dtos;

public record LowerPlungerDto : IServerDto
{
    public Guid Id { get; init; }
    public required string Name { get; init; } = null!;
    public string? PartNumber { get; init; }
    public string? Description { get; init; }
    public int? ControlHeight { get; init; }
    public Guid? ComponentImageId { get; init; }
    public bool IsPreAssembled { get; init; }
    public MaterialReferenceDto? Material { get; init; }
}
