namespace SollaRix.Server.Domain.Measurements.Cross;

/// <summary>
/// A null result means utilization is unknown, which is different from zero.
/// </summary>
public interface IMeasurementsStatisticsCrossDomainService
{
    /// <returns>storage utilization in interval [0;1] or NULL, if not available</returns>
    double? GetStorageUtilization();
}
