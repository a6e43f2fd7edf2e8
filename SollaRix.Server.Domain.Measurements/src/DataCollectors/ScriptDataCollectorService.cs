/*
 * Answers GetDataCollectorState queries from the injected script data collector by reporting the
 * sliding-window average over time of its "Data" metric.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.DataCollectors;

public class ScriptDataCollectorService : IScriptDataCollectorService
{
    private readonly IScriptDataCollector _collector;

    public ScriptDataCollectorService(IScriptDataCollector collector)
    {
        _collector = collector;
    }

    public Task<SingleResult<DataCollectorState>> HandleAsync(QueryContext<GetDataCollectorState> context)
    {
        // The value is computed synchronously and returned as an already completed task; the query
        // context is not consulted.
        return Task.FromResult(
            new DataCollectorState(_collector.DataMetrics["Data"].GetSlidingWindowsAvgOverTime())
            .ToSingleResult()
            );
    }
}
