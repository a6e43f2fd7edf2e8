/*
 * An immutable record that locates one script execution attempt by experiment, cell group,
 * controller and execution id.
 */
namespace SollaRix.Server.Domain.Experiments.Contract;

public record ScriptExecutionActionTarget
{
  public required Guid ExperimentId { get; init; }
  public required Guid CellGroupId { get; init; }
  public required Guid ControllerId { get; init; }
  public required Guid ScriptExecutionId { get; init; }
  public required int ScriptExecutionAttempt { get; init; }
}
