/*
 * Holds the same six decimal readings, timestamp and extra-value map as MultiMeterChangedDto, but
 * has no path or channel id and is not an IDto.
 */
namespace NorraVio.Device.Messages.Messages;

public class MultiMeterStateDto
{
	public decimal I12 { get; set; }
	public decimal I1R { get; set; }
	public decimal I2R { get; set; }
	public decimal V12 { get; set; }
	public decimal V1R { get; set; }
	public decimal V2R { get; set; }
	public DateTimeOffset UpdatedOn { get; set; }
	public Dictionary<string, string> AdditionalData { get; set; } = new Dictionary<string, string>();
}
