/*
 * Holds six decimal readings fixed at initialization, a ChannelTag, and an open-ended dictionary
 * for extra values.
 */
using System.Collections.Generic;
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.Messages
{
    public class MultiMeterMessage : IBoardMessage
    {
        public decimal V12 { get; init; }
        public decimal V1R { get; init; }
        public decimal V2R { get; init; }
        public decimal I12 { get; init; }
        public decimal I1R { get; init; }
        public decimal I2R { get; init; }
        public ChannelTag ChannelTag { get; set; }

        /// <summary>
        /// Starts empty rather than null, so entries can be added directly unless the setter
        /// replaces it with null.
        /// </summary>
        public Dictionary<string,object> AdditionalData { get; set; } = new Dictionary<string, object>();
    }
}
