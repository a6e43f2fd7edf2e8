/*
 * Keeps named CounterMetric instances, created on first lookup, and prints them as a fixed-width
 * table. The actor looks up counters per message type while handling and calls
 * DumpToConsoleSomeTime after each update, so each collector prints at most once every five
 * seconds.
 */
using System.Text;
using NorraVio.Core.Counters;

namespace NorraVio.Core.Actors
{
    public class MetricsCollector
    {
        private readonly Dictionary<string, CounterMetric> _counterMetrics;
        private DateTimeOffset _lastDump;

        public MetricsCollector()
        {
            _counterMetrics = new Dictionary<string, CounterMetric>();
        }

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
            var stringBuilder = new StringBuilder();

            stringBuilder.AppendLine($"{"Metric Name",-50}{"Count",-10}{"Avg",-10}{"Sum",-10}{"Sliding Window Sum",-20}{"Sliding Window Rate",-20}{"Sliding Window Avg",-20}");
            foreach (var keyValuePair in _counterMetrics)
            {
                // Avg is the mean per value in the window. Sliding Window Sum and Sliding Window
                // Avg both show the window total divided by its seconds.
                stringBuilder.AppendLine($"{keyValuePair.Key,-50}{keyValuePair.Value.Count,-10}{keyValuePair.Value.GetSlidingWindowsAvgPerValue(),-10:F2}{keyValuePair.Value.Sum,-10}{keyValuePair.Value.GetSlidingWindowSum(),-20:F2}{keyValuePair.Value.GetSlidingWindowRate(),-20:F2}{keyValuePair.Value.GetSlidingWindowsAvgOverTime(),-20:F2}");

            }

            return stringBuilder.ToString();
        }

        public bool DumpToConsoleSomeTime()
        {
            // _lastDump starts at its default value, so the first call always dumps.
            if ((DateTimeOffset.Now - _lastDump).TotalSeconds > 5)
            {
                Console.WriteLine(DumpToString());
                _lastDump = DateTimeOffset.Now;
                return true;
            }
            return false;
        }
    }
}
