/*
 * Record holding a target temperature for a time, an optional maximum slope, and the request time,
 * all of which must be set on creation.
 */
namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime;

public record TemperatureControllerSetPoint
{
	public required DateTimeOffset Time { get; set; }
	public required double         Temperature { get; set; }
	public required double?        MaximumSlope { get; set; }
	public required DateTimeOffset RequestedAt { get; set; }
}
