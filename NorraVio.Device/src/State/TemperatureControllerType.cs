/*
 * Kinds of temperature controller, including a simulated one, where I16Chamber has value 0.
 */
namespace NorraVio.Device.State;

public enum TemperatureControllerType
{
    I16Chamber, TempController1, Simulated
}
