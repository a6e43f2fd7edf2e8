/*
 * Transfers a component image as Base64 text, keyed by its id.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Contract.Dtos;

public record ComponentImageDto : IServerDto
{
    public Guid Id { get; init; }
    
    public string ImageBase64 { get; init; } = null!;
}
