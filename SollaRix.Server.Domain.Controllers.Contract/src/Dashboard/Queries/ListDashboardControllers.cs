/*
 * Paged list query for dashboard controllers with an optional search string. Each listed item maps
 * back to a single-controller query through its Id, and both interest checks accept every context
 * and patch.
 */
using SollaRix.Server.Domain.Controllers.Contract.Dashboard.Dtos;
using SollaRix.Server.Domain.Controllers.Contract.Dtos;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract.Dashboard.Queries;

[EntityInformation(Name = "Controller")]
public record ListDashboardControllers : IListQuery<DashboardControllerDto>
{
    public string? SearchString { get; set; } = null;
    public int CurrentPage { get; set; } = 0;
    public int PageSize { get; set; } = 10;

    /// <summary>
    /// Builds the per-item query from the same id that GetIdForModel reads from each listed model.
    /// </summary>
    public IQuery CreateSingleQuery(Guid id)
    {
        return new GetDashboardController
        {
            ControllerId = id
        };
    }

    public bool IsInterestedIn(IQueryContext context)
    {
        return true;
    }

    public Guid GetIdForModel(DashboardControllerDto model)
    {
        return model.Id;
    }

    public bool IsInterestedIn(IPatch patch)
    {
        return true;
    }
}
