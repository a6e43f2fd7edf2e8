/*
 * Counts values added to a metric, keeping an all-time total and count plus a queue of timestamped
 * values from which rolling five-second figures are read. Add and AddFast both update the totals
 * and enqueue; Add also drops expired entries, while AddFast leaves that to a later read or to
 * ForceRemoveOld, so the queue can grow between them. Every sliding-window reader prunes first and
 * then aggregates what remains. One private lock guards all state, and the pruning helper runs
 * only from inside it.
 */
using System.Collections.Concurrent;

namespace SollaRix.Server.Utils.Common.Metrics;

public class CounterMetric
{
    /// <summary>
    /// Width of the rolling window and the divisor for the per-second figures.
    /// </summary>
    private const double WindowTimeSeconds = 5;
    /// <summary>
    /// Entries are enqueued in arrival order, so pruning from the head can stop at the first entry
    /// still inside the window.
    /// </summary>
    private readonly Queue<(long count, DateTime time)> _countHistory = new();
    /// <summary>
    /// All-time totals, which ClearHistory leaves unchanged because it empties only the queue.
    /// </summary>
    private long _totalSum;
    private long _totalCount;
    private readonly object _lock = new();
    public void Add(long value = 1)
    {
        lock (_lock)
        {
            _totalCount++;
            _totalSum += value;
            _countHistory.Enqueue((value, DateTime.Now));                 
            RemoveOldEntries();
        }
    }
    public void AddFast(long value = 1)
    {
        lock (_lock)
        {
            _totalCount++;
            _totalSum += value;
            _countHistory.Enqueue((value, DateTime.Now));
        }
    }
    public void ForceRemoveOld()
    {
        lock (_lock)
        {
            RemoveOldEntries();
        }
    }
    public long Sum
    {
        get
        {
            lock (_lock)
            {
                return _totalSum;
            }
        }
    }
    public long Count
    {
        get
        {
            lock (_lock)
            {
                return _totalCount;
            }
        }
    }
    public double GetSlidingWindowSum()
    {
        lock (_lock)
        {
            RemoveOldEntries();
            return _countHistory.Sum(entry => entry.count);
        }
    }
    public double GetSlidingWindowRateOverTime()
    {
        lock (_lock)
        {
            RemoveOldEntries();
            // Counts entries rather than their values: 12 entries in the window give 12 / 5 = 2.4
            // per second.
            return _countHistory.Count / WindowTimeSeconds;
        }
    }
    public double GetSlidingWindowSumOverTime()
    {
        lock (_lock)
        {
            RemoveOldEntries();
            // Values summing to 30 within the window give 30 / 5 = 6.
            return _countHistory.Sum(entry => entry.count) / WindowTimeSeconds;
        }
    }
    public double GetSlidingWindowsAvgOverTime()
    {
        lock (_lock)
        {
            RemoveOldEntries();
            if (_countHistory.Count > 0)
            {
                return _countHistory.Sum(entry => entry.count) / WindowTimeSeconds;
            }

            return 0;
        }
    }

    public double GetSlidingWindowsAvgPerValue()
    {
        lock (_lock)
        {
            RemoveOldEntries();
            // Average throws on an empty sequence, so an empty window returns 0 instead.
            if (_countHistory.Count > 0)
            {
                // Values 2 and 4 in the window average 3.
                return _countHistory.Average(entry => entry.count);
            }

            return 0;
        }
    }
    /// <summary>
    /// Caller must hold _lock; drops head entries stamped more than five seconds before now.
    /// </summary>
    private void RemoveOldEntries()
    {
        var currentTime = DateTime.Now.AddSeconds(-WindowTimeSeconds);
        while (_countHistory.Count > 0 && _countHistory.Peek().time < currentTime)
        {
            _countHistory.Dequeue();
        }
    }
    public void ClearHistory()
    {
        lock (_lock)
        {
            while (_countHistory.Count > 0)
            {
                _countHistory.Dequeue();
            }
        }
    }
}
