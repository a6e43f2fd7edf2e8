/*
 * Describes a script execution's temperature request: controller, set point, optional slope,
 * request time, waiting status and optional deadline.
 */
namespace SollaRix.Server.Domain.Measurements.Contract.DataCollectors;

public record ScriptExecutionStatisticsTemperatureRequestDto
{
  public required Guid TemperatureControllerId { get; set; }

  public required double SetPointTemperature { get; set; }

  /// <summary>
  /// Must be set at creation, yet may be null.
  /// </summary>
  public required double? MaximumSlope { get; set; }

  public bool IsDoneWaiting { get; set; } = false;

  public required DateTimeOffset RequestedAt { get; set; }

  public DateTimeOffset? WillWaitUntil { get; set; }
}
