/*
 * Two assignment modes numbered from one, so the default zero matches neither.
 */
namespace NorraVio.Device.Messages.Messages;

public enum TemperatureControllerAssignmentModeDto {
    Automatic = 1,
    Manual = 2,
}
