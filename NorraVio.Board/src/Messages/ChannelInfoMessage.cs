namespace NorraVio.Board.Messages;

using NorraVio.Hardware.HardwareCommunications;

/// <summary>
/// EventId and Created default to a fresh Guid and the local creation time.
/// </summary>
public sealed record ChannelInfoMessage : IBoardMessage
{
	// Channel statistics for each channel
	public IList<ChannelStatus> Channels { get; set; } = [];

	// Event identifier (in case of reprocessing of messages)
	public Guid EventId { get; set; } = Guid.NewGuid();

	// The time this message was created
	public DateTimeOffset Created { get; set; } = DateTimeOffset.Now;
	
	public ChannelTag ChannelTag { get; set; }
};
