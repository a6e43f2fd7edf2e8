/*
 * Describes a temperature controller within a channel by its identity, a fixed flag and nested
 * current state.
 */
using System;

namespace NorraVio.Device.Messages.Messages {
    public class TemperatureControllerInChannelStateDto {
        public required Guid TemperatureControllerId { get; set; }
        public required string TemperatureControllerName { get; set; }
        public required bool IsFixed { get; set; }
        /// <summary>
        /// The null! only silences the nullable warning, so Current stays null until it is
        /// assigned.
        /// </summary>
        public TemperatureControllerInChannelCurrentDto Current { get; set; } = null!;
    }
}
