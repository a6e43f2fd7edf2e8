/*
 * Tracks the import of one script execution output: the next line number expected, flags for
 * deletion, broken import and missing lines, and an optional controlled stream.
 */
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Utils.Server.StreamControl;

namespace SollaRix.Server.Domain.Measurements.DataCollectors;

public record ScriptDataCollectorForScriptExecutionOutputState
{
  public bool DeletionOnControllerRequested { get; set; } = false;
  public required ScriptExecutionOutput Output { get; set; }
  public long NextExpectedLineNumber { get; set; } = 0;
  public bool BrokenImport { get; set; } = false;
  public IControlledStream? Stream { get; set; } = null;
  public bool IgnoreMissingLineNumbers { get; set; } = false;

  public async Task StopStreamAsync()
  {
    if (Stream != null)
    {
      await Stream.DisposeAsync().ConfigureAwait(false);
      // Setting the reference to null makes a second StopStreamAsync call do nothing.
      Stream = null;
    }
  }
}
