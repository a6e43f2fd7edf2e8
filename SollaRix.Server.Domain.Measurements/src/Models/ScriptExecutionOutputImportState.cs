
namespace SollaRix.Server.Domain.Measurements.Models;

/// <summary>
/// State of the script execution outputs step.
/// </summary>
public enum ScriptExecutionOutputImportState
{
    /// <summary>
    /// InProgress is the zero value, so a fresh record starts in it.
    /// </summary>
    InProgress = 0,

    Done,

    Canceled
}
