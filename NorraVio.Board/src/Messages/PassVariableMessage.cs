/*
 * Carries one Key/Value pair as strings, with time and message count.
 */
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.Messages
{
    public class PassVariableMessage : IBoardMessage
    {
        public ChannelTag ChannelTag { get; set; }
        /// <summary>
        /// Because of the required modifier, object initializers must set Time, MsgCount, Key and
        /// Value, though each may still be null.
        /// </summary>
        public required string? Time { get; set; }

        public required string? MsgCount { get; set; }

        public required string? Key { get; set; }

        public required string? Value { get; set; }
    }
}
