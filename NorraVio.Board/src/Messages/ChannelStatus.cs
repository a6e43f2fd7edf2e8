namespace NorraVio.Board.Messages;

/// <summary>
/// Text fields start as placeholders, never null: a channel without hardware reads as NoHardware
/// with unknown details, board version 0 and an empty cell tag.
/// </summary>
public sealed record ChannelStatus
{
	// The id of the channel
	public Guid ChannelId { get; set; }

	// The name of the channel
	public string Name { get; set; } = "unknown";

	// The serial number of the battery cell for this channel
	public string SerialNumber { get; set; } = "unknown";

	// The type of the channel
	public string ChannelType { get; set; } = "NoHardware";

	// The state of the channel
	public string State { get; set; } = "NoHardware";

	// Battery, Board or TestChamber
	public string Path { get; set; } = "unknown";

	// If the cell is inserted
	public bool IsCellInserted { get; set; }

	// The prefix ID of the current battery cell
	public string CellTag { get; set; } = "";

	// The Board ID of the hardware
	public string BoardId { get; set; } = "unknown";
	
	// The Board Version of the hardware
	public string BoardVersion { get; set; } = "0";

	// The Firmware version of the hardware
	public string FirmwareVersion { get; set; } = "unknown";

	// Firmware datum
	public string FirmwareDate { get; set; } = "unknown";

	// The type of tester (external (default) or internal)
	public string TesterType { get; set; } = "unknown";
	
	// Hardware Initialized
	public bool HardwareInitialized { get; set; }
}
