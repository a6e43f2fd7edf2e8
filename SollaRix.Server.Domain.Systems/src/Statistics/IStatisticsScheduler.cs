/*
 * Contract to start statistics scheduling asynchronously, taking a cancellation token.
 */
namespace SollaRix.Server.Domain.Systems.Statistics;

public interface IStatisticsScheduler
{
    Task StartAsync(CancellationToken cancellationToken);
}
