/*
 * Carries no data beyond its ChannelTag, so only its type sets it apart.
 */
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.Messages
{
    public class IdleMessageMessage : IBoardMessage
    {
        public ChannelTag ChannelTag { get; set; }
    }
}
