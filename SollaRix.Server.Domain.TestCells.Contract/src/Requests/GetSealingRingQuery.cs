using System;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Contract.Requests;

[EntityInformation(Name = "SealingRing")]
public record GetSealingRingQuery: ISubscribableSingleQuery<SealingRingDto>
{
    /// <summary>
    /// Id of the sealing ring object to get
    /// </summary>
    public Guid SealingRingId { get; init; }

    /// <summary>
    /// Accepts every query context. SealingRingId is init-only, so it is fixed once the query is
    /// built.
    /// </summary>
    public bool IsInterestedIn(IQueryContext context) => true;
}
