/*
 * Carries output header details: time, message count and file as optional strings, plus a list of
 * HeaderFieldType entries.
 */
using System.Collections.Generic;
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.Messages
{
    public class OutputHeaderMessage : IBoardMessage
    {
        public string? Time { get; set; }
        public string? MsgCount { get; set; }
        public string? File { get; set; }

        /// <summary>
        /// Null unless set, so readers must check before iterating.
        /// </summary>
        public IList<HeaderFieldType>? FieldListType { get; set;}

        public ChannelTag ChannelTag { get; set; }
    }
}
