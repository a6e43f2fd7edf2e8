/*
 * Transfers an electrolyte's catalogue data; Name must be set at construction, while part number,
 * description and image id may be null.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Contract.Dtos;

public record ElectrolyteDto : IServerDto
{
    public Guid Id { get; init; }

    public required string Name { get; init; }

    public string? PartNumber { get; init; }
    
    public string? Description { get; init; }
    
    public Guid? ComponentImageId { get; init; }
}
