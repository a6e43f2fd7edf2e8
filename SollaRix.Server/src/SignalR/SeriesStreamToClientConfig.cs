/*
 * Settings for streaming one series to one client.
 */
namespace SollaRix.Server.SignalR;

public class SeriesStreamToClientConfig
{
    /// <summary>
    /// Fixed at 100000; there is no setter, so callers cannot change it.
    /// </summary>
    public int MaxDataPoints { get; } = 100000; 
    public string SeriesName { get; set; } = default!;
    public Guid MeasurementId { get; set; }
    public Guid SeriesId { get; set; }
    public string ClientId { get; set; } = default!;
    public TimeSpan FromPointInTime { get; set; }
}
