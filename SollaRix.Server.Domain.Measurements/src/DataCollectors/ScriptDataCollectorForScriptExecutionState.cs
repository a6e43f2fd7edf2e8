/*
 * Gathers the collector state for one script execution: deletion and restart flags, an optional
 * running re-export, metrics, a description, and per-output states keyed by string.
 */
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Utils.Common.Metrics;

namespace SollaRix.Server.Domain.Measurements.DataCollectors;

public record ScriptDataCollectorForScriptExecutionState
{
  public ScriptDataCollectorReExportState? RunningExport;

  public bool DeletionRequested { get; set; } = false;
  public bool DeletionCompleted { get; set; } = false;

  /// <summary>
  /// Only code in this assembly can set a restart request, while any caller can read it.
  /// </summary>
  public ScriptDataCollectorRestartState? ScriptDataCollectorRestartRequest { get; internal set; }

  public required ScriptExecution ScriptExecution { get; set; }

  public MetricsCollector Metrics { get; } = new();

  public string StateDescription { get; set; } = string.Empty;

  public IDictionary<string, ScriptDataCollectorForScriptExecutionOutputState> Outputs { get; } = new Dictionary<string, ScriptDataCollectorForScriptExecutionOutputState>();
}
