/*
 * Mutable message, exposed through IDto, that carries one channel's changed multimeter readings:
 * six decimal values, a timestamp, a path and a string map for extra values.
 */
namespace NorraVio.Device.Messages.Messages;

using NorraVio.Core.Observers;

public class MultiMeterChangedDto : IDto
{
	/// <summary>
	/// Starts as an empty string rather than null, so it is only null if a caller assigns null.
	/// </summary>
	public string Path { get; set; } = string.Empty;
	public Guid ChannelId { get; set; }
	public decimal V12 { get; set; }
	public decimal V1R { get; set; }
	public decimal V2R { get; set; }
	public decimal I12 { get; set; }
	public decimal I1R { get; set; }
	public decimal I2R { get; set; }
	public DateTimeOffset UpdatedOn { get; set; }
	/// <summary>
	/// Starts as an empty dictionary, so entries can be added without creating it first.
	/// </summary>
	public Dictionary<string, string> AdditionalData { get; set; } = new Dictionary<string, string>();
}
