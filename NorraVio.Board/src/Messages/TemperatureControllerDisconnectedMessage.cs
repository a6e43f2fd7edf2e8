/*
 * Record signalling that a temperature controller, identified by Guid, disconnected.
 */
namespace NorraVio.Board.Messages;

public record TemperatureControllerDisconnectedMessage(Guid Id)
{ }
