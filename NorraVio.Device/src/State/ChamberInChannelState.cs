/*
 * Ties a channel to a temperature controller by id and name, marks whether it is fixed, and holds
 * its current readings.
 */
namespace NorraVio.Device.State;

public record ChamberInChannelState
    {
        public required Guid TemperatureControllerId { get; set; }
        public required string TemperatureControllerName { get; set; }
        public bool IsFixed { get; set; } = false;
        /// <summary>
        /// Has no initializer, so it stays null until assigned.
        /// </summary>
        public TemperatureControllerInChannelCurrentState Current { get; set; }
    }
