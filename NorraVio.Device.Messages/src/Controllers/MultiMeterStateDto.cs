/*
 * Holds six decimal meter readings, extra string pairs and their update time.
 */
namespace NorraVio.Device.Messages.Controllers;

public record MultiMeterStateDto
{
    public decimal I12 { get; set; }

    public decimal I1R { get; set; }

    public decimal I2R { get; set; }

    public decimal V12 { get; set; }

    public decimal V1R { get; set; }

    public decimal V2R { get; set; }

    /// <summary>
    /// Starts empty, so it is non-null unless a caller assigns null.
    /// </summary>
    public Dictionary<string, string> AdditionalData { get; set; } = [];

    public DateTimeOffset UpdatedOn { get; set; }
}
