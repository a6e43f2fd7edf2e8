/*
 * Board message reporting script progress for a channel as cycle and step counters plus a
 * percentage.
 */
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.Messages
{
    public class ScriptProgressMessage : IBoardMessage
    {
        public string Time { get; set; }
        public string MsgCount { get; set; }
        public int Cycle { get; set; }
        public int Step { get; set; }
        public double Percent { get; set; }
        public ChannelTag ChannelTag { get; set; }
    }
}
