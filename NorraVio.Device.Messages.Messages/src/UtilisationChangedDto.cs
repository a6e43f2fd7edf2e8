using NorraVio.Core.Observers;

namespace NorraVio.Device.Messages.Messages;

/// <summary>
/// Sent when the load of the controller's computer changed; the values are fractions of 1.
/// </summary>
public sealed record UtilisationChangedDto : IDto
{
	public double CpuTemperature { get; set; }
	public double CpuUtilisation { get; set; }
	public double RamUtilisation { get; set; }
	public double HddUtilisation { get; set; }
	public DateTimeOffset UpdatedOn { get; set; }
}
