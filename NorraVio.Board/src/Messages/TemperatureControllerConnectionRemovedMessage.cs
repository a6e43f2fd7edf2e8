namespace NorraVio.Board.Messages;

//Temperaturecontroller lost (while running)
public sealed record TemperatureControllerConnectionRemovedMessage(string DevPath)
{ }
