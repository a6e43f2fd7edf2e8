/*
 * Requests one lower plunger, as a LowerPlungerDto, by an init-only Guid; subscription interest is
 * unconditional.
 */
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Contract.Requests;

[EntityInformation(Name = "LowerPlunger")]
public record GetLowerPlungerQuery: ISubscribableSingleQuery<LowerPlungerDto>
{
    public Guid LowerPlungerId { get; init; }

    /// <summary>
    /// Returns true for any context; the context is not read.
    /// </summary>
    public bool IsInterestedIn(IQueryContext context)
        => true;
}
