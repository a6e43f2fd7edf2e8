/*
 * Declares a server disk-usage query whose result may be null.
 */
namespace SollaRix.Server.Domain.Experiments.Execution.ExecutionControl;

public interface IExperimentStatisticsCrossDomainService
{
    public double? GetServerDiskUsage();
}
