/*
 * Transfers an electrode's catalogue data; Name must be set at construction, and the image is
 * linked by optional id rather than embedded.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Contract.Dtos;

public record ElectrodeDto : IServerDto
{
    public Guid Id { get; init; }

    public required string Name { get; init; }

    public string? PartNumber { get; init; }
    
    public string? Description { get; init; }
    
    public Guid? ComponentImageId { get; init; }
}
