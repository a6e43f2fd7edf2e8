/*
 * Defines a subscribable single query that returns one RuntimeControllerStateDto, selected by
 * ControllerId. ListController builds this query from a model id.
 */
using SollaRix.Server.Domain.Controllers.Contract.Dtos;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract;

[EntityInformation(Name = "Controller")]
public record GetController : ISubscribableSingleQuery<RuntimeControllerStateDto>
{
    public Guid ControllerId { get; set; }

    public bool IsInterestedIn(IQueryContext context) => true;
}
