/*
 * Carries a sealing ring's data as a server DTO; unlike the lower plunger DTO it has no height,
 * material or pre-assembly flag.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Contract.Dtos;

public record SealingRingDto : IServerDto
{
    public Guid Id { get; init; }
    public required string Name { get; init; } = null!;
    public string? PartNumber { get; init; }
    public string? Description { get; init; }
    public Guid? ComponentImageId { get; init; }
}
