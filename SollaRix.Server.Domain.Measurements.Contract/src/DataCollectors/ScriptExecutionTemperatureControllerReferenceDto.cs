/*
 * Names a temperature controller by identifier and name, both required at creation.
 */
namespace SollaRix.Server.Domain.Measurements.Contract.DataCollectors;

public record ScriptExecutionTemperatureControllerReferenceDto
{
  public required Guid TemperatureControllerId { get; set; }

  public required string TemperatureControllerName { get; set; }
}
