/*
 * Board message marking completed initialisation; the caller sets its event id, creation time and
 * channel tag.
 */
using NorraVio.Hardware.HardwareCommunications;
using System;

namespace NorraVio.Board.Messages
{
    public sealed record InitCompletedMessage : IBoardMessage
    {
        public Guid EventId { get; set; }
        public DateTimeOffset Created { get; set; }
        public ChannelTag ChannelTag { get; set; }
    }
}
