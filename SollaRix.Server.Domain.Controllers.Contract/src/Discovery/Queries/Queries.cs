/*
 * Defines the queries and a command for discovered controllers, all sharing one entity name. The
 * list query maps each model's Id to a single-item query, and neither query ever filters any
 * context or patch.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Controllers.Contract.Discovery.Dtos;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract.Discovery.Queries;

[EntityInformation(Name = "DiscoveredController")]
public class GetDiscoveredController : ISubscribableSingleQuery<DiscoveredTesterDto>
{
    public Guid DiscoveredControllerId { get; set; }

    public bool IsInterestedIn(IQueryContext context)
    {
        return true;
    }
}

[EntityInformation(Name = "DiscoveredController")]
public class ListDiscoveredController : IListQuery<DiscoveredTesterDto>
{
    public IQuery CreateSingleQuery(Guid id)
    {
        return new GetDiscoveredController { DiscoveredControllerId = id };
    }

    /// <summary>
    /// Starts empty rather than null.
    /// </summary>
    public string Filter { get; set; } = string.Empty;

    public bool IsInterestedIn(IQueryContext context)
    {
        return true;
    }

    /// <summary>
    /// Together with CreateSingleQuery, this turns a list entry's Id into the
    /// DiscoveredControllerId of a single query.
    /// </summary>
    public Guid GetIdForModel(DiscoveredTesterDto model)
    {
        return model.Id;
    }

    public bool IsInterestedIn(IPatch patch)
    {
        return true;
    }
    
    public Page? Page { get; set; }
}

/// <summary>
/// Has no fields, so the entity name set by its attribute is the only information it carries.
/// </summary>
[EntityInformation(Name = "DiscoveredController")]
public class SearchTesterCommand : BaseCommand
{
}
