/*
 * Holds a controller's name, network addresses and coupling, plus a calculated primary address
 * marked IgnoreForMapping.
 */
using System.Diagnostics.CodeAnalysis;
using SollaRix.Server.Utils.Common.Mapping;

namespace SollaRix.Server.Domain.Controllers.Contract.Dtos;

public record ControllerSettingsDto
{
    public string[] NetworkAddresses { get; init; }
    public string Name { get; init; }
    
    public CouplingDto? Coupling { get; set; }

    [IgnoreForMapping]
    public string CalculatedPrimaryNetworkAddress { get; set; } = "";
}
