/*
 * Defines a subscribable single query that returns one UnassignedChannelWithCellResultDto,
 * selected by channel id.
 */
using SollaRix.Server.Domain.Controllers.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract;

[EntityInformation(Name = "UnassignedChannelWithCell")]
public record GetUnassignedChannelWithCell : ISubscribableSingleQuery<UnassignedChannelWithCellResultDto>
{
    /// <summary>
    /// Set only at initialization; ListUnassignedChannelsWithCells fills it from a listed model's
    /// Id.
    /// </summary>
    public Guid ChannelId { get; init; }

    public bool IsInterestedIn(IQueryContext context) => true;
}
