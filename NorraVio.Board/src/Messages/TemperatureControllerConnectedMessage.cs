/*
 * Record signalling that the temperature controller with this tag connected.
 */
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.Messages;

public record TemperatureControllerConnectedMessage(TemperatureControllerTag TemperatureControllerTag)
{ }
