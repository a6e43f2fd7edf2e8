using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.Messages;

//Temperaturecontroller detected while running
public sealed record TemperatureControllerConnectionDetectedMessage(TemperatureControllerTag TemperatureControllerTag)
{ }
