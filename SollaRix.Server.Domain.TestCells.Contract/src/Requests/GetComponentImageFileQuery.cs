using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Contract.Requests;

/// <summary>
/// The stored image of a component as a PNG file to download.
/// </summary>
[EntityInformation(Name = "ComponentImage")]
public record GetComponentImageFileQuery : IFileQuery
{
    public Guid ComponentImageId { get; set; }
}
