using NorraVio.Board.Enums;
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.Messages;

/// <summary>
/// Sent by a board connection whenever it enters a state.
/// </summary>
public sealed record BoardStateChanged : IBoardMessage
{
    public ChannelTag ChannelTag { get; set; }
    public BoardConnectionStates State { get; init; }
    public string StateDescription { get; init; } = string.Empty;
    public BoardTypeEnum BoardType { get; init; }
}
