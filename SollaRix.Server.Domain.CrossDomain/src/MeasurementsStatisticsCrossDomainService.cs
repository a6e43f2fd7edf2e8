/*
 * Forwards the statistics manager's disk usage to the measurements domain as storage utilization.
 * It keeps the manager given to the constructor and returns its nullable value unchanged.
 */
using SollaRix.Server.Domain.Measurements.Cross;
using SollaRix.Server.Domain.Systems.Statistics;

namespace SollaRix.Server.Domain.CrossDomain;

public class MeasurementsStatisticsCrossDomainService : IMeasurementsStatisticsCrossDomainService
{
    #region Constructor

    public MeasurementsStatisticsCrossDomainService(
        IStatisticsManager statisticsManager)
    {
        // The discard only drops the value of the assignment, and no null check is made.
        _ = _systemManager = statisticsManager;
    }

    #endregion

    #region IMeasurementsStatisticsCrossDomainService Members

    public double? GetStorageUtilization() => _systemManager.GetDiskUsage();

    #endregion

    #region Fields

    private IStatisticsManager _systemManager;

    #endregion
}
