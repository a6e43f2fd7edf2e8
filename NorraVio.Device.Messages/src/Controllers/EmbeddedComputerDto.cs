/*
 * Embedded computer details: hostname and addresses are required; utilization and software version
 * may be null.
 */
namespace NorraVio.Device.Messages.Controllers;

public class EmbeddedComputerDto
{
    public required string Hostname { get; set; }
    public required string[] IPs { get; set; }
    public UtilizationDto? Utilization { get; set; }
    public string? MidevioSoftwareVersion { get; set; }
}
