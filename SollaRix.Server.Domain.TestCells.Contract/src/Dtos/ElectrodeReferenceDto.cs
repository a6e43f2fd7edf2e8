/*
 * Points to an electrode by id and name only, without part number, description or image.
 */
namespace SollaRix.Server.Domain.TestCells.Contract.Dtos;

public record ElectrodeReferenceDto
{
    public Guid ElectrodeId { get; init; }

    public required string Name { get; init; }
}
