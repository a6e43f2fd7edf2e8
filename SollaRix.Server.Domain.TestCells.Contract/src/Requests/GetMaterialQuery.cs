/*
 * Requests one material, as a MaterialDto, by a settable Guid; subscription interest is
 * unconditional.
 */
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Contract.Requests;

[EntityInformation(Name = "Material")]
public record GetMaterialQuery: ISubscribableSingleQuery<MaterialDto>
{
    public Guid MaterialId { get; set; }

    /// <summary>
    /// Returns true for any context; the context is not read.
    /// </summary>
    public bool IsInterestedIn(IQueryContext context)
        => true;
}
