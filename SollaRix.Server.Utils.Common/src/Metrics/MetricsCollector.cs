/*
 * Holds named counters created on first lookup and reports them either as a fixed-width text table
 * or as a dictionary of transfer objects. Each report reads every counter's totals and sliding
 * figures, and those readers prune their windows as a side effect. DumpToConsoleSomeTime limits
 * printing of the table to once per five seconds, using the stored time of the last print. The
 * dictionary itself is read and written without any lock.
 */
namespace SollaRix.Server.Utils.Common.Metrics;

using System.Text;

public class MetricsCollector
{
    private readonly Dictionary<string, CounterMetric> _counterMetrics;
    /// <summary>
    /// Starts at the default value, so the first throttled dump always prints.
    /// </summary>
    private DateTimeOffset _lastDump;

    public MetricsCollector()
    {
        _counterMetrics
            = new Dictionary<string, CounterMetric>();
    }

    /// <summary>
    /// Returns the existing counter for the name, or creates and stores a new one, so a lookup
    /// never yields null.
    /// </summary>
    public CounterMetric this[string name]
    {
        get
        {
            if (!_counterMetrics.ContainsKey(name))
            {
                _counterMetrics[name] = new CounterMetric();
            }

            return _counterMetrics[name];
        }
    }

    public string DumpToString()
    {
        var sb = new StringBuilder();
        // Negative alignments left-justify each header within its column width, matching the
        // widths used by the data rows below.
        sb.AppendLine($"{"Metric Name"
                        , -50}{"Count"
                        , -10}{"Avg"
                        , -10}{"Sum"
                        , -10}{"Sliding Window Sum"
                        , -20}{"Sliding Window Rate"
                        , -20}{"Sliding Window Avg"
                        , -20}");

        // The Avg column shows the per-value sliding average, not an all-time figure; the
        // fractional columns are formatted to two decimals.
        foreach (var (k, v) in _counterMetrics)
            sb.AppendLine($"{k
                            , -50}{ v.Count
                            , -10}{ v.GetSlidingWindowsAvgPerValue() 
                            , -10:F2}{ v.Sum
                            , -10}{ v.GetSlidingWindowSum()
                            , -20:F2}{ v.GetSlidingWindowRateOverTime()
                            , -20:F2}{ v.GetSlidingWindowsAvgOverTime()
                            , -20:F2}");
        return sb.ToString();
    }
    
    public bool DumpToConsoleSomeTime()
    {
        
        // Strictly more than five seconds must have passed; a call that returns false prints
        // nothing and leaves the timestamp as it was.
        if ((DateTimeOffset.Now - _lastDump).TotalSeconds > 5)
        {                      
            Console.WriteLine(DumpToString());
            _lastDump = DateTimeOffset.Now;
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// The sliding figures come from separate reader calls, each of which prunes the window again
    /// before computing.
    /// </summary>
    public Dictionary<string, MetricsDto> DumpToObject()
    {
        var ret = new Dictionary<string, MetricsDto>();
        foreach (var (k, v) in _counterMetrics)
            ret[k] = new MetricsDto
            {
                Count = v.Count,
                Sum = v.Sum,
                SlidingAvg = v.GetSlidingWindowsAvgPerValue(),
                SlidingSum = v.GetSlidingWindowSum(),
                SlidingSumOverTime = v.GetSlidingWindowSumOverTime(),
                SlidingAvgOverTime = v.GetSlidingWindowsAvgOverTime()
            };

        return ret;
    }
    
    public void ForceRemoveOld()
    {
        // Prunes every counter's window, which clears entries left behind by AddFast calls.
        foreach (var metric in _counterMetrics.Values)
        {
            metric.ForceRemoveOld();
        }
    }

    
}
