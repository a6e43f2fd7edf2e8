/*
 * Board message that names another message through MessageName, stamped with an event id, creation
 * time and channel tag.
 */
using NorraVio.Hardware.HardwareCommunications;
using System;

namespace NorraVio.Board.Messages;
public sealed record ErrorMessage : IBoardMessage
{
    public string MessageName { get; set; } = string.Empty;
    public Guid EventId { get; set; }
    public DateTimeOffset Created { get; set; }
    public ChannelTag ChannelTag { get; set; }
}
