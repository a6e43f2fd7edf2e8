/*
 * Serilog sink that stores each emitted event in its own bounded buffer, so recent entries can be
 * read back.
 */
using Serilog.Core;
using Serilog.Events;

namespace NorraVio.Tools.Logs;

public class CircularBufferSink : ILogEventSink
{
    private readonly CircularBuffer _buffer;

    public CircularBufferSink(int capacity)
    {
        _buffer = new CircularBuffer(capacity);
    }

    public void Emit(LogEvent logEvent)
    {
        _buffer.Enqueue(logEvent);
    }

    public IEnumerable<LogEvent> GetLogs()
    {
        return _buffer.GetLogs();
    }
}
