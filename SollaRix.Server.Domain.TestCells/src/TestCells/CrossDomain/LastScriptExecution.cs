namespace SollaRix.Server.Domain.TestCells.TestCells.CrossDomain;

/// <summary>
/// This object caches the last script executedin the script engine
/// </summary>
public record LastScriptExecution
{
    public required Guid TestCellId { get; init; }
    /// <summary>
    /// The only settable member and not required, so it is 0 when omitted.
    /// </summary>
    public int CellBuildNumber { get; set; }
    public required Guid ExperimentId { get; init; }
    public required string ExperimentName { get; init; }
    public required Guid CellGroupId { get; init; }
    public required string CellGroupName { get; init; }
    /// <summary>
    /// Not required, so false when omitted.
    /// </summary>
    public bool IsRunning { get; init; }
}
