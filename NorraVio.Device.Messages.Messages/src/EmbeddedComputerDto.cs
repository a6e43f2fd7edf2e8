namespace NorraVio.Device.Messages.Messages;

/// <summary>
/// The controller's own computer: names, load and hardware statistics.
/// </summary>
public class EmbeddedComputerDto
{
	public required string Hostname { get; set; }
	public required string[] IPs { get; set; }
	public UtilizationDto? Utilization { get; set; }
	public string? MidevioSoftwareVersion { get; set; }
	public StatisticsDto? Statistics { get; set; }
}
