/*
 * Mutable record describing an embedded computer by required hostname and two software version
 * strings, with optional utilization and an IP list that starts empty rather than null.
 */
using System.Diagnostics.CodeAnalysis;
using NorraVio.Device.Messages.Controllers;

namespace SollaRix.Server.Domain.Controller.Runtime;

public record EmbeddedComputerMessage
{
    public required string    Hostname                    { get; set; }
    public        string[]    IPs                         { get; set; } = [];
    public        UtilizationDto? Utilization               { get; set; }
    public required string    MidevioSoftwareVersion          { get; set; }
    public required string    AvailableMidevioSoftwareVersion { get; set; }
}
