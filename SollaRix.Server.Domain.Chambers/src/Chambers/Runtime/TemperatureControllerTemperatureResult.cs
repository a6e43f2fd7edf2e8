/*
 * Record holding a current temperature at a time, with a set point and slope that may be null, all
 * of which must be set on creation.
 */
namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime;

public record TemperatureControllerTemperatureResult
{
	public required DateTimeOffset Time { get; set; }
	public required double?        SetPointTemperature { get; set; }
	public required double         CurrentTemperature { get; set; }
	public required double?        Slope { get; set; }
}
