/*
 * Contract for statistics: disk usage, which may be null, table-size refreshes and a combined
 * StatisticsDto.
 */
using SollaRix.Server.Domain.Systems.Contract.Statistics;

namespace SollaRix.Server.Domain.Systems.Statistics;


public interface IStatisticsManager
{
    double? GetDiskUsage();
    StatisticsDto GetStatistics();
    void RefreshAll();
    void RefreshTableSizes();
    Task UpdateDiskUsageAsync();
}
