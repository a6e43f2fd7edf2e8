namespace SollaRix.Server.Domain.Measurements.Contract.DataCollectors.Monitoring;

/// <summary>
/// Represents the progress of a re-export of a single file
/// </summary>
public record ScriptDataCollectorReExportMonitoringState(
  string FileName,
  long FromLineNumber,
  long ToLineNumber,
  double Percent
);
