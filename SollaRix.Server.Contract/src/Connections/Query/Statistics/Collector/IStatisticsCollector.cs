/*
 * Startable collector that takes statistics messages one at a time, asynchronously.
 */
using System.Threading.Tasks;

namespace SollaRix.Server.Contract.Connections.Query.Statistics.Collector
{
    public interface IStatisticsCollector : IStartStopAble
    {
        Task ProcessMessageAsync(IStatisticsMessage message);
    }
}
