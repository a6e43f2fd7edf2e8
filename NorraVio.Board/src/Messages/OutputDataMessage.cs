/*
 * Carries one output record: time, message count and file as optional strings, plus a Save integer
 * and a Data string.
 */
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.Messages
{
    public class OutputDataMessage : IBoardMessage
    {
        public string? Time { get; set; }
        public string? MsgCount { get; set; }
        public string? File { get; set; }
        /// <summary>
        /// Save is an int, not a bool, so any integer is accepted.
        /// </summary>
        public int Save { get; set; }
        public string? Data { get; set; }
        public ChannelTag ChannelTag { get; set; }
    }
}
