/*
 * Records numeric samples with timestamps under one lock. It keeps an all-time count and sum plus
 * a list of samples from the last WindowTimeSeconds. Add and the pruning getters drop samples
 * older than the window, and the getters derive per-second and per-sample figures from what
 * remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorraVio.Core.Counters
{
    public class CounterMetric
    {
        private readonly List<(long Value, DateTime At)> _countHistory = new();
        private readonly object _lock = new();
        /// <summary>
        /// All-time totals, never reset or pruned.
        /// </summary>
        private long _totalSum;
        private long _totalCount;

        /// <summary>
        /// A new window applies from the next pruning; samples already removed stay gone.
        /// </summary>
        public double WindowTimeSeconds { get; set; } = 5;

        public void Add(long value = 1)
        {
            lock (_lock)
            {
                _totalCount++;
                _totalSum += value;

                _countHistory.Add((value, DateTime.Now));

                // Pruning on every Add keeps the list to roughly one window of samples; timestamps
                // use local DateTime.Now.
                var earliestTime = DateTime.Now.AddSeconds(-WindowTimeSeconds);

                _countHistory.RemoveAll(entry => entry.At < earliestTime);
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
                var earliestTime = DateTime.Now.AddSeconds(-WindowTimeSeconds);

                _countHistory.RemoveAll(entry => entry.At < earliestTime);

                if (_countHistory.Count > 0)
                {
                    // Divides the window total by the window length, giving a per-second figure:
                    // values 100 and 150 in a 5 s window give 250 / 5 = 50.
                    return _countHistory.Sum(entry => entry.Value) / WindowTimeSeconds;
                }

                return 0;
            }
        }

        public double GetSlidingWindowRate()
        {
            lock (_lock)
            {
                var earliestTime = DateTime.Now.AddSeconds(-WindowTimeSeconds);

                _countHistory.RemoveAll(entry => entry.At < earliestTime);

                if (_countHistory.Count > 0)
                {
                    // Samples per second: 10 samples in a 5 s window give 2.
                    return (double)_countHistory.Count / WindowTimeSeconds;
                }

                return 0;
            }
        }

        public double GetSlidingWindowsAvgPerSecond()
        {
            lock (_lock)
            {
                var earliestTime = DateTime.Now.AddSeconds(-WindowTimeSeconds);

                _countHistory.RemoveAll(entry => entry.At < earliestTime);

                if (_countHistory.Count > 0)
                {
                    // Same computation as GetSlidingWindowSum.
                    return _countHistory.Sum(entry => entry.Value) / WindowTimeSeconds;
                }

                return 0;
            }
        }

        public double GetSlidingWindowsAvgOverTime()
        {
            lock (_lock)
            {
                var earliestTime = DateTime.Now.AddSeconds(-WindowTimeSeconds);

                // Filters into a copy without removing stale entries, so this reader leaves the
                // history unchanged.
                List<(long Value, DateTime At)> validValues = _countHistory.FindAll(entry => entry.At >= earliestTime);

                if (validValues.Count > 0)
                {
                    return validValues.Sum(entry => entry.Value) / WindowTimeSeconds;
                }

                return 0;
            }
        }

        public double GetSlidingWindowsAvgPerValue()
        {
            lock (_lock)
            {
                var earliestTime = DateTime.Now.AddSeconds(-WindowTimeSeconds);

                List<(long Value, DateTime At)> validValues = _countHistory.FindAll(entry => entry.At >= earliestTime);

                if (validValues.Count > 0)
                {
                    // Mean of the values themselves, not per second: 100 and 150 give 125.
                    return validValues.Average(entry => entry.Value);
                }

                return 0;
            }
        }
    }
}
