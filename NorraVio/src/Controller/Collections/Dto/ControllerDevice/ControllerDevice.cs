/*
 * Describes one controller device with four text fields defaulting to "unknown", a nested channel
 * overview and four metric series.
 */
namespace NorraVio.Controller.Collections.Dto.ControllerDevice;

using NorraVio.Core.Observers;

public sealed record ControllerDevice : IDto
{
    public string TesterType { get; set; } = "unknown";

    public string IpAddress { get; set; } = "unknown";

    public string AliasName { get; set; } = "unknown";

    public string NetworkName { get; set; } = "unknown";

    /// <summary>
    /// This property is get-only, so callers update the counts on the existing object rather than
    /// replacing it.
    /// </summary>
    public ChannelOverviewDto ChannelOverview { get; } = new();

    /// <summary>
    /// Each series starts as 60 zeros, because new decimal[60] is zero-filled, and stays at 60
    /// entries unless a caller adds or removes items.
    /// </summary>
    public IList<decimal> CpuTemperature { get; } = new List<decimal>(new decimal[60]);

    public IList<decimal> CpuUtilisation { get; } = new List<decimal>(new decimal[60]);

    public IList<decimal> RamUtilisation { get; } = new List<decimal>(new decimal[60]);

    public IList<decimal> HddUtilisation { get; } = new List<decimal>(new decimal[60]);
}
