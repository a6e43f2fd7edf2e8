namespace NorraVio.Board.Messages;

using NorraVio.Hardware.HardwareCommunications;

/// <summary>
/// EventId and Created default to a fresh Guid and local time.
/// </summary>
public sealed record ControllerStoppedMessage : IBoardMessage
{
	// The event identifier
	public Guid EventId { get; set; } = Guid.NewGuid();

	// When this event was created
	public DateTimeOffset Created { get; set; } = DateTimeOffset.Now;

	public ChannelTag ChannelTag { get; set; }
}
