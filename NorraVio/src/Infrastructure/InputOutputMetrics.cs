/*
 * Publishes received-byte, transmitted-byte and poll-request counts through a
 * System.Diagnostics.Metrics meter so metric listeners can collect them. Callers report raw
 * amounts, and each counter adds up whatever it is given.
 */
using System.Diagnostics.Metrics;

namespace NorraVio.Infrastructure
{
    public class InputOutputMetrics : IInputOutputMetrics
    {
        /// <summary>
        /// One meter per instance, and all three counters are created from it.
        /// </summary>
        private readonly Meter _ioMeter = new("ValroLin.NorraVio.Metrics.Io");

        private readonly Counter<long> _requestCounter;
        private readonly Counter<long> _rxCounter;
        private readonly Counter<long> _txCounter;

        public InputOutputMetrics()
        {
            // The "B/S" and "#/S" units are only metadata labels, not computed rates.
            _rxCounter = _ioMeter.CreateCounter<long>("ReceivedBytes", "B/S", "Number of Received Bytes from Hardware per Second");
            _txCounter = _ioMeter.CreateCounter<long>("TransmittedBytes", "B/S", "Number of transmitted Bytes to Hardware per Second");
            _requestCounter = _ioMeter.CreateCounter<long>("Requests", "#/S", "Number of Poll-Requests");
        }

        public void AddRx(long rxBytes)
        {
            _rxCounter.Add(rxBytes);
        }

        public void AddTx(long txBytes)
        {
            _txCounter.Add(txBytes);
        }

        public void AddRequest()
        {
            // Each call counts exactly one poll request.
            _requestCounter.Add(1);
        }
    }
}
