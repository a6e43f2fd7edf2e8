namespace NorraVio.Board.Messages;

using NorraVio.Core.Reasons;
using NorraVio.Hardware.HardwareCommunications;

/// <summary>
/// All three properties are required, including the channel tag.
/// </summary>
public sealed record CustomExceptionMessage : IBoardMessage
{
	// Reason of event
	public required Reason Reason { get; set; }

	// When this event was created
	public required DateTimeOffset Created { get; set; }

	public required ChannelTag ChannelTag { get; set; }
}
