/*
 * Holds the changing runtime state of one channel: traffic counters, work items, current and last
 * cell, board, firmware, error and meter data. Equality and hashing depend only on ChannelTag, so
 * instances with the same tag match each other even while their other properties change. That lets
 * them serve as dictionary or set keys.
 */
using NorraVio.Board;
using NorraVio.Core.Counters;
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Device.State;

public class ChannelState
{
    public ChannelState(ChannelTag channelTag)
    {
        ChannelTag = channelTag;
    }

    public CounterMetric Rx { get; set; } = new();

    public CounterMetric Tx { get; set; } = new();

    public IList<WorkState> Work { get; } = new List<WorkState>();


    public ChannelTag ChannelTag { get; }


    public string Name { get; set; } = "unknown";
    public string TechnicalName { get; set; } = "unknown";

    public BoardConnectionStates State { get; set; }

    public CellState? Cell { get; set; }
    public CellState? LastCell { get; set; }

    public ChamberInChannelState? TemperatureController { get; set; }

    /// <summary>
    /// Starts as null despite the non-nullable type, so it must be assigned before any member of it
    /// is read.
    /// </summary>
    public BoardState Board { get; set; } = null!;

    public FirmwareState? Firmware { get; set; }

    public ErrorState? ErrorState { get; set; }

    public MultiMeterState? MultiMeter { get; set; }


    public string? StateDescription { get; set; }

    public DateTimeOffset Heartbeat { get; set; }

    private bool Equals(ChannelState other)
    {
        return ChannelTag.Equals(other.ChannelTag);
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        // The runtime types must be exactly the same, so a derived instance never equals a base
        // instance with the same tag.
        return obj.GetType() == GetType() && Equals((ChannelState)obj);
    }

    public override int GetHashCode()
    {
        return ChannelTag.GetHashCode();
    }

    /// <summary>
    /// Only Cell counts here. LastCell may still hold a value after removal without making this
    /// true.
    /// </summary>
    public bool IsCellInserted()
    {
        return Cell != null;
    }
}
