
/*
 * Tracks one script execution's output, pairing changeable import and export status with identity
 * and field data fixed at creation.
 */
namespace SollaRix.Server.Domain.Measurements.Contract.DataCollectors.Monitoring;

public record ScriptExecutionOutputMonitoringState
{
    /// <summary>
    /// Only these two have setters, so they can change after construction, which also changes this
    /// record's value equality.
    /// </summary>
    public required ScriptExecutionOutputImportMonitoringState ImportState { get; set; }
    public required bool ExportComplete { get; set; }

    public required Guid ScriptExecutionId { get; init; }
    public required string Name { get; init; }
    public required OutputFieldDto[] Fields { get; init; }
}
