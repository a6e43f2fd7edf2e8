/*
 * Carries board hardware details as optional strings that are neither parsed nor checked, plus a
 * ChannelTag like the other IBoardMessage types here.
 */
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.Messages
{
    public class HardwareInfoMessage : IBoardMessage
    {
        public string? Time { get; set; }
        public string? BoardId { get; set; }
        public string? BoardSN { get; set; }
        public string? BoardRevMajor { get; set; }
        public string? FirmwareVersion { get; set; }
        public string? FirmwareDate { get; set; }
        public string? BoardType { get; set; }
        /// <summary>
        /// Unlike the string fields, ChannelTag is not declared nullable.
        /// </summary>
        public ChannelTag ChannelTag { get; set; }
    }
}
