namespace SollaRix.Server.Domain.Measurements.DataCollectors;

/// <summary>
/// With FromLineNumber 10 and ToLineNumber 14, five lines are exported; halfway through, Percent
/// would be 0.5.
/// </summary>
public record ScriptDataCollectorReExportState(string FileName, long FromLineNumber, long ToLineNumber, double Percent)
{
  /// <summary>
  /// Requested name of a file for the re-exported messages.
  /// </summary>
  public string FileName { get; init; } = FileName;

  /// <summary>
  /// Start number of line (inclusive) to export.
  /// </summary>
  public long FromLineNumber { get; init; } = FromLineNumber;

  /// <summary>
  /// End number of line (inclusive) to export.
  /// </summary>
  public long ToLineNumber { get; init; } = ToLineNumber;

  /// <summary>
  /// Progress (in %) as a fraction - i.e. 75% -> 0.75
  /// </summary>
  public double Percent { get; init; } = Percent;
}
