/*
 * Supplies dashboard statistics inside a caller's shared transaction, and experiment data looked
 * up by experiment and cell group ids.
 */
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Controller.Dashboard.CrossDomain;

public interface IDashboardCrossDomainService {
    Task<DashboardStatistics> GetDashboardStatsAsync(SharedTransaction transaction);
    Task<DashboardExperiment> GetDashBoardExperimentAsync(Guid experimentId, Guid cellGroupId);
}
