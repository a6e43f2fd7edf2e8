namespace NorraVio.Board.Messages;

using NorraVio.Hardware.HardwareCommunications;

/// <summary>
/// Unlike ControllerStoppedMessage, EventId and Created stay default unless set.
/// </summary>
public sealed record ControllerStarted : IBoardMessage
{
	// The event identifier
	public Guid EventId { get; set; }

	// When this event was created
	public DateTimeOffset Created { get; set; }

	public ChannelTag ChannelTag { get; set; }
}
