/*
 * Tracks monitoring of one script execution output: the output, its stream state, next expected
 * line number, and import and deletion flags.
 */
using System.Diagnostics.CodeAnalysis;

namespace SollaRix.Server.Domain.Measurements.Contract.DataCollectors.Monitoring;

public record ScriptDataCollectorForScriptExecutionOutputMonitoringState
{
  public bool DeletionOnControllerRequested { get; set; } = false;

  public required ScriptExecutionOutputMonitoringState Output { get; set; }

  public long NextExpectedLineNumber { get; set; }

  public bool BrokenImport { get; set; } = false;

  /// <summary>
  /// Not initialized, so null until assigned.
  /// </summary>
  public ControlledStreamMonitoringState Stream { get; set; }

  public bool IgnoreMissingLineNumbers { get; set; } = false;
}
