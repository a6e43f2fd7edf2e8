using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.Messages;

/// <summary>
/// Reported by a board when a cell is inserted into or removed from its slot.
/// </summary>
public sealed record CellInsertionStateMessage : IBoardMessage
{
    public ChannelTag ChannelTag { get; set; }
}
