/*
 * Carries one temperature controller's identity, assignment mode and type, which must be set in
 * the object initialiser because they are required.
 */
using System;

namespace NorraVio.Device.Messages.Messages {
    public class TemperatureControllerDto {
        public required Guid TemperatureControllerId { get; set; }
        public required string TemperatureControllerName { get; set; }
        public required TemperatureControllerAssignmentModeDto AssignmentMode { get; set; }
        public required TemperatureControllerTypeDto Type { get; set; }
        public double Temperature { get; set; }
        /// <summary>
        /// Unlike Temperature, which defaults to 0, the set point is nullable, so a controller can
        /// carry no set point at all.
        /// </summary>
        public double? SetPointTemperature { get; set; }
    }
}
