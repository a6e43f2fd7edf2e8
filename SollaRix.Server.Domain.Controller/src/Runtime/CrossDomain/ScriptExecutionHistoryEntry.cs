/*
 * Ties one script execution to its experiment, test cell and cell group, also carrying the
 * experiment and group names.
 */
using System;

namespace SollaRix.Server.Domain.Controller.Runtime.CrossDomain;

public record ScriptExecutionHistoryEntry
{
    /// <summary>
    /// All six properties are required and settable, so initializers must assign every one, names
    /// included.
    /// </summary>
    public required Guid ScriptExecutionId { get; set; }
    public required Guid ExperimentId { get; set; }
    public required string ExperimentName { get; set; }
    public required Guid TestCellId { get; set; }
    public required Guid CellGroupId { get; set; }
    public required string CellGroupName { get; set; }
}
