/*
 * Board message carrying integer connection matrix, GStat, bandwidth range and current range
 * values for one channel.
 */
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.Messages
{
    public class PGStatChangedMessage : IBoardMessage
    {
        public string Time { get; set; }
        public string MsgCount { get; set; }
        public int ConnectionMatrix { get; set; }
        public int GStat { get; set; }
        public int BandwidthRange { get; set; }
        public int CurrentRange { get; set; }
        /// <summary>
        /// Both set values stay strings; any numeric parsing is left to consumers.
        /// </summary>
        public string PStatSetVolt { get; set; }
        public string GStatSetAmpere { get; set; }
        public ChannelTag ChannelTag { get; set; }

    }

}
