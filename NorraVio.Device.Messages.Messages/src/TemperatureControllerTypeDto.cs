/*
 * Kinds of temperature controller, numbered implicitly from zero in declared order.
 */
namespace NorraVio.Device.Messages.Messages;

public enum TemperatureControllerTypeDto {
    I16Chamber,
    TempController1,
    Simulated,
}
