using SollaRix.Server.Domain.Controllers.Contract.Dashboard.Dtos;
using SollaRix.Server.Domain.Controllers.Contract.Dtos;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract.Dashboard.Queries;

/// <summary>
/// Shares the entity name "Controller" with ListDashboardControllers, which builds this query for
/// single items.
/// </summary>
[EntityInformation(Name = "Controller")]
public record GetDashboardController : ISubscribableSingleQuery<DashboardControllerDto>
{
    public Guid ControllerId { get; set; }

    /// <summary>
    /// Accepts every context unconditionally; nothing is filtered by context here.
    /// </summary>
    public bool IsInterestedIn(IQueryContext context)
    {
        return true;
    }
}


[EntityInformation(Name = "Experiment")]
public record GetDashboardExperiment: ISubscribableSingleQuery<DashboardExperimentDto>
{
    /// <summary>
    /// Identifier of experiment in which cell group in which PAT states are calculated
    /// </summary>
    public Guid ExperimentId { get; set; }

    /// <summary>
    /// Identifier of cell group in which PAT states are calculated
    /// </summary>
    public Guid CellGroupId { get; set; }
}
