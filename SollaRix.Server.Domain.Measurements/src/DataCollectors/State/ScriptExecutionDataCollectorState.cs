/*
 * Holds the collector state for one script execution, with output states keyed by file name, its
 * own metrics and a description; RemoveFileIfExists drops one entry.
 */
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Utils.Common.Metrics;

namespace SollaRix.Server.Domain.Measurements.DataCollectors.State;

public record ScriptExecutionDataCollectorState(ScriptExecution Execution)
{
  public ScriptExecution Execution { get; set; } = Execution;
  public Dictionary<string, ScriptExecutionDataCollectorOutputState> Files { get; } = new();
  public MetricsCollector Metrics { get; } = new();
  public string StateDescription { get; set; } = string.Empty;

  /// <summary>
  /// A name that is not in Files is ignored.
  /// </summary>
  public void RemoveFileIfExists(string fileName)
  {
    if (Files.ContainsKey(fileName))
    {
      Files.Remove(fileName);
    }
  }
}
