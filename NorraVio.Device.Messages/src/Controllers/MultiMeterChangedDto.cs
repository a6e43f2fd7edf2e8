/*
 * Carries one channel's multimeter readings, six decimal values with a timestamp, plus free-form
 * string pairs.
 */
using NorraVio.Device.Messages.Other;

namespace NorraVio.Device.Messages.Controllers;

public class MultiMeterChangedDto : IDto
{
    /// <summary>
    /// The user path.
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
    /// Starts as an empty dictionary, so readers need no null check unless a sender assigns null.
    /// </summary>
    public Dictionary<string, string> AdditionalData { get; set; } = new();
}
