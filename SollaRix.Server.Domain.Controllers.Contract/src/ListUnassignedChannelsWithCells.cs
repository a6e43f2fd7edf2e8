/*
 * Defines a list query over unassigned channels with cells that accepts every query context and
 * every patch. It maps each listed model's Id to a GetUnassignedChannelWithCell query.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract;

[EntityInformation(Name = "UnassignedChannelWithCell")]
public record ListUnassignedChannelsWithCells : IListQuery<UnassignedChannelWithCellResultDto>
{

    public IQuery CreateSingleQuery(Guid id) => new GetUnassignedChannelWithCell { ChannelId = id };

    public bool IsInterestedIn(IQueryContext context) => true;

    public Guid GetIdForModel(UnassignedChannelWithCellResultDto model) => model.Id;

    public bool IsInterestedIn(IPatch patch) => true;

    /// <summary>
    /// Starts as an empty string rather than null.
    /// </summary>
    public string Filter { get; set; } = string.Empty;
}
