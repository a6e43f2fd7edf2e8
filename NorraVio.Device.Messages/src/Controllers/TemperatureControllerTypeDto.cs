/*
 * Temperature controller kinds; I16Chamber is 0 and so is the default value.
 */
namespace NorraVio.Device.Messages.Controllers
{
    public enum TemperatureControllerTypeDto
    {
        I16Chamber = 0,
        TempController1 = 1,
        Simulated = 2,
    }
}
