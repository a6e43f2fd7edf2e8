/*
 * Holds one script execution's monitoring snapshot: the execution itself, deletion flags, a
 * description, optional metrics and per-output states keyed by string.
 */
using SollaRix.Server.Utils.Common;
using SollaRix.Server.Utils.Common.Metrics;

namespace SollaRix.Server.Domain.Measurements.Contract.DataCollectors.Monitoring;

public record ScriptDataCollectorForScriptExecutionMonitoringState
{
  /// <summary>
  /// A public field rather than a property, and null unless assigned.
  /// </summary>
  public ScriptDataCollectorReExportMonitoringState? RunningExport;

  public bool DeletionRequested { get; set; } = false;

  public bool DeletionCompleted { get; set; } = false;

  public required ScriptExecutionDto ScriptExecution { get; set; }

  public string StateDescription { get; set; } = string.Empty;

  /// <summary>
  /// Starts empty, unlike Metrics, which starts null.
  /// </summary>
  public IDictionary<string, ScriptDataCollectorForScriptExecutionOutputMonitoringState> Outputs { get; set; } = new Dictionary<string, ScriptDataCollectorForScriptExecutionOutputMonitoringState>();

  public Dictionary<string, MetricsDto>? Metrics { get; set; }
}
