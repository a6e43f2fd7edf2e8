/*
 * Board message carrying a channel's stream position, stamped at construction with a new random id
 * and local time.
 */
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.Messages;

public sealed record PositionInStreamMessage : IBoardMessage
{
    public Guid EventId { get; set; } = Guid.NewGuid();

    public DateTimeOffset Created { get; set; } = DateTimeOffset.Now;

    public ulong PositionInStream { get; set; }
    public ChannelTag ChannelTag { get; set; }
}
