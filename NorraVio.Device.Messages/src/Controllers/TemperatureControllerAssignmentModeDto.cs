/*
 * Assignment modes are numbered from 1, so the default value 0 names no member.
 */
namespace NorraVio.Device.Messages.Controllers
{
    public enum TemperatureControllerAssignmentModeDto
    {
        Automatic = 1,
        Manual = 2,
    }
}
