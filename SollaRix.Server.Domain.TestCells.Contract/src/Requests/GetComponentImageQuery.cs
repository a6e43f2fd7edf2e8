/*
 * Requests one component image, as a ComponentImageDto, by its Guid; subscription interest is
 * unconditional.
 */
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Contract.Requests;

[EntityInformation(Name = "ComponentImage")]
public record GetComponentImageQuery: ISubscribableSingleQuery<ComponentImageDto>
{
    public Guid ComponentImageId { get; set; }

    /// <summary>
    /// Returns true for any context; the context is not read.
    /// </summary>
    public bool IsInterestedIn(IQueryContext context)
        => true;
}
