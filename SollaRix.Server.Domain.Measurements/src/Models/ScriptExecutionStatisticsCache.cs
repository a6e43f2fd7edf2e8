/*
 * Mutable record holding a script run's current statistics: time, line count, estimated file size
 * in MB, progress, step, cycle, unconfirmed error and warning flags, an optional temperature
 * request and output variables.
 */
namespace SollaRix.Server.Domain.Measurements.Models;

public record ScriptExecutionStatisticsCache
{
    public double Time { get; set; }
    public long LineCount { get; set; }
    public double EstimatedFileSizeInMb { get; set; }
    
    public double Progress { get; set; }
    
    public int Step { get; set; }
    
    public int Cycle { get; set; }

    public bool HasNotConfirmedErrors { get; set; }
    public bool HasNotConfirmedWarnings { get; set; }

    public ScriptExecutionStatisticsTemperatureRequest? TemperatureRequest { get; set; }
    /// <summary>
    /// Starts as an empty dictionary, so it is non-null unless a caller assigns null.
    /// </summary>
    public Dictionary<string, string> OutputVariables { get; set; } = new Dictionary<string, string>();
}
