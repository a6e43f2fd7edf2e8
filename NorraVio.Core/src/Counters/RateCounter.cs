namespace NorraVio.Core.Counters;

/// <summary>
/// Counts events, such as messages sent on a connection, over a sliding window of a few seconds.
/// </summary>
public class RateCounter
{
    private readonly CounterMetric _metric = new();

    public void Ping()
    {
        _metric.Add();
    }
}
