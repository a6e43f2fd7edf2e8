/*
 * Carries one stream's settings from the collector to the factory, with the same defaults as
 * Stream: capacity 1000, warning at 900, Wait mode.
 */
namespace RenneTra.Server;

public class StreamConfig
{
    public StreamConfig(string streamName, int capacity = 1000, int warningAtCapacity = 900,
        StreamFullMode mode = StreamFullMode.Wait)
    {
        StreamName = streamName;
        Capacity = capacity;
        WarningAtCapacity = warningAtCapacity;
        Mode = mode;
    }

    public string StreamName { get; }
    public int Capacity { get; }
    public int WarningAtCapacity { get; }
    public StreamFullMode Mode { get; }
}
