/*
 * Offers the same counting interface as the queue-based counter, but stores timestamped values in
 * a list and prunes with RemoveAll, which scans the whole list on each call. Add prunes after
 * appending, AddFast does not, and ForceRemoveOld prunes on demand. The sum and rate readers prune
 * before aggregating, while the two average readers copy the in-window entries with FindAll and
 * leave expired ones in the list. All state is read and changed under one lock.
 */
using System.Collections.Concurrent;

namespace SollaRix.Server.Utils.Common.Metrics;

public class CounterMetricSlow
{
    private const double WindowTimeSeconds = 5;
    private readonly List<(long count, DateTime time)> _countHistory = [];
    /// <summary>
    /// All-time totals, never reduced by pruning.
    /// </summary>
    private long _totalSum = 0;
    private long _totalCount = 0;
    private readonly object _lock = new();

    public void Add(long value = 1)
    {
        lock (_lock)
        {
            _totalCount++;
            _totalSum += value;
            _countHistory.Add((value, DateTime.Now));

            // Taken after the append, so the value just added falls inside the window.
            var fiveSecondsAgo = DateTime.Now.AddSeconds(-WindowTimeSeconds);
            // An entry exactly five seconds old is kept, since only strictly older ones match.
            _countHistory.RemoveAll(entry => entry.time < fiveSecondsAgo);
        }
    }

    public void ForceRemoveOld()
    {
        lock (_lock)
        {
            var fiveSecondsAgo = DateTime.Now.AddSeconds(-WindowTimeSeconds);
            _countHistory.RemoveAll(entry => entry.time < fiveSecondsAgo);
        }
    }

    /// <summary>
    /// Skips pruning, so entries pile up until Add, ForceRemoveOld or a pruning reader runs.
    /// </summary>
    public void AddFast(long value = 1)
    {
        lock (_lock)
        {
            _totalCount++;
            _totalSum += value;
            _countHistory.Add((value, DateTime.Now));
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
            var fiveSecondsAgo = DateTime.Now.AddSeconds(-WindowTimeSeconds);
            _countHistory.RemoveAll(entry => entry.time < fiveSecondsAgo);
            if (_countHistory.Count > 0)
            {
                return _countHistory.Sum(entry => entry.count);
            }

            return 0;
        }
    }

    public double GetSlidingWindowRateOverTime()
    {
        lock (_lock)
        {
            var fiveSecondsAgo = DateTime.Now.AddSeconds(-WindowTimeSeconds);
            _countHistory.RemoveAll(entry => entry.time < fiveSecondsAgo);
            if (_countHistory.Count > 0)
            {      
                // The rate counts entries, not values: 7 entries give 7 / 5 = 1.4.
                return _countHistory.Count() / WindowTimeSeconds;
            }

            return 0;
        }
    }

    public double GetSlidingWindowsAvgOverTime()
    {
        lock (_lock)
        {
            var fiveSecondsAgo = DateTime.Now.AddSeconds(-WindowTimeSeconds);
            // FindAll returns a filtered copy; the stored list is not pruned here, so expired
            // entries remain until a pruning call.
            var findAll = _countHistory.FindAll(entry => entry.time >= fiveSecondsAgo);
            if (findAll.Count > 0)
            {
                return findAll.Sum(entry => entry.count) / WindowTimeSeconds;
            }

            return 0;
        }
    }

    public double GetSlidingWindowsAvgPerValue()
    {
        lock (_lock)
        {
            var fiveSecondsAgo = DateTime.Now.AddSeconds(-WindowTimeSeconds);
            var findAll = _countHistory.FindAll(entry => entry.time >= fiveSecondsAgo);
            if (findAll.Count > 0)
            {
                // Entries with values 1, 2 and 6 average 3.
                return findAll.Average(entry => entry.count);
            }

            return 0;
        }
    }
}
