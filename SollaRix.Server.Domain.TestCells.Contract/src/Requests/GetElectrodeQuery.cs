/*
 * Requests one electrode, as an ElectrodeDto, by an init-only Guid; subscription interest is
 * unconditional.
 */
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Contract.Requests;

[EntityInformation(Name = "Electrode")]
public record GetElectrodeQuery: ISubscribableSingleQuery<ElectrodeDto>
{
    public Guid ElectrodeId { get; init; }

    /// <summary>
    /// Returns true for any context; the context is not read.
    /// </summary>
    public bool IsInterestedIn(IQueryContext context)
        => true;
}
