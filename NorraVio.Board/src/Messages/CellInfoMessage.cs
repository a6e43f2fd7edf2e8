using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.Messages;

/// <summary>
/// Reported by a board about the cell in its slot: 1 means inserted, detected or read. The EEPROM
/// content is the cell's JSON with single quotes.
/// </summary>
public sealed record CellInfoMessage : IBoardMessage
{
    public ChannelTag ChannelTag { get; set; }
    public int CellInserted { get; init; }
    public int EepromDetected { get; init; }
    public int EepromReadSuccess { get; init; }
    public string? EepromContent { get; init; }
}
