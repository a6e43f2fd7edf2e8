/*
 * Identifies a series in a measurement and the offset to stream from.
 */
namespace SollaRix.Server.SignalR;

public class SeriesStreamerConfiguration
{
    public string SeriesName { get; set; } = default!;
    public Guid SeriesId { get; set; }

    public Guid MeasurementId { get; set; }
    public TimeSpan FromPointInTime { get; set; }
}
