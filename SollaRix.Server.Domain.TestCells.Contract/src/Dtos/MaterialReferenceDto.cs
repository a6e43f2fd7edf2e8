/*
 * Points to a material by id, with an optional copy of its name.
 */
namespace SollaRix.Server.Domain.TestCells.Contract.Dtos;

public record MaterialReferenceDto
{
    public Guid MaterialId { get; init; }
    public string? Name { get; init; }
}
