/*
 * Describes a material as a server DTO with an id, a required name and an optional description.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Contract.Dtos;

public record MaterialDto : IServerDto
{
    public Guid Id { get; init; }
    public required string Name { get; init; } = null!;
    public string? Description { get; init; }
}
