/*
 * Exposes the statistics manager's disk usage to the experiment execution domain. It keeps the
 * manager given to the constructor and returns its nullable reading unchanged.
 */
namespace SollaRix.Server.Domain.CrossDomain;

public class ExperimentStatisticsCrossDomainService :
    Experiments.Execution.ExecutionControl.IExperimentStatisticsCrossDomainService
{
    #region Constructor

    public ExperimentStatisticsCrossDomainService(
        Systems.Statistics.IStatisticsManager statisticsManager)
    {
        // The discard only drops the value of the assignment expression, and the argument is
        // stored without a null check.
        _ = _systemManager = statisticsManager;
    }

    #endregion

    #region IExperimentStatisticsCrossDomainService Members

    public double? GetServerDiskUsage() => _systemManager.GetDiskUsage();

    #endregion

    #region Fields

    private Systems.Statistics.IStatisticsManager _systemManager;

    #endregion
}
