namespace SollaRix.Server.WebUi.Domains.ScriptExecutions.Charts;

/// <summary>
/// Whether a chart of a data view is shown in full or minimized to its title bar.
/// </summary>
public enum ChartDisplayState
{
    Normal,
    Minimized,
}
