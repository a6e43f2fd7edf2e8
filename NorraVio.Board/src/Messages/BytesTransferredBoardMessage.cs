using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.Messages;

/// <summary>
/// Number of bytes sent to or received from one board, for the channel's traffic counters.
/// </summary>
public sealed record BytesTransferredBoardMessage : IBoardMessage
{
    public ChannelTag ChannelTag { get; set; }
    public long BytesTransferred { get; init; }
    public bool IsReceive { get; init; }
}
