/*
 * Describes a host: name, addresses, utilization, and installed versus available software
 * versions.
 */
namespace SollaRix.Server.Domain.Controllers.Contract.Dtos;

public record EmbeddedComputerDto
{
    public string Hostname { get; set; }

    /// <summary>
    /// Starts empty rather than null.
    /// </summary>
    public string[] IPs { get; set; } = Array.Empty<string>();

    public UtilizationDto Utilization { get; set; }

    public string MidevioSoftwareVersion { get; set; }

    public string AvailableMidevioSoftwareVersion { get; set; }
}
