/*
 * Defines a subscribable single-result query, keyed by a cell tag string, whose result is a
 * ChannelReferenceDto; it accepts every query context.
 */
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract;

[EntityInformation(Name = "Controller")]
public record GetChannelForTestCellQuery(string CellTag) : ISubscribableSingleQuery<ChannelReferenceDto>, IQuery<SingleResult<ChannelReferenceDto>>
{
    public bool IsInterestedIn(IQueryContext context) => true;
}
