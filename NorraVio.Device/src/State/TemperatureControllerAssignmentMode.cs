/*
 * Assignment modes start at 1, so the default value 0 matches no member.
 */
namespace NorraVio.Device.State;

public enum TemperatureControllerAssignmentMode
{
    Automatic=1,
    Manual
}
