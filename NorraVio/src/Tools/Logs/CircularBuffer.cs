/*
 * Keeps only the most recent log events up to a fixed capacity, dropping the oldest first.
 */
using System.Collections.Concurrent;
using Serilog.Events;

namespace NorraVio.Tools.Logs;

public class CircularBuffer
{
    private readonly ConcurrentQueue<LogEvent> _queue;

    private readonly int _capacity;

    public CircularBuffer(int capacity)
    {
        _capacity = capacity;
        _queue = new ConcurrentQueue<LogEvent>();
    }

    public void Enqueue(LogEvent logEvent)
    {
        _queue.Enqueue(logEvent);

        // Trimming happens after adding: with capacity 3, the fourth event drops the first one,
        // and capacity 0 leaves the queue empty after each call.
        while (_queue.Count > _capacity)
        {
            LogEvent? dequeued;
            _queue.TryDequeue(out dequeued);
        }
    }

    public IEnumerable<LogEvent> GetLogs()
    {
        return _queue;
    }
}
