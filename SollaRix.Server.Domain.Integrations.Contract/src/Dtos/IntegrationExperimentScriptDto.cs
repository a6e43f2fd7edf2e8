/*
 * Mutable script record with a required reference, name and type; it implements no interface.
 */
using SollaRix.Server.Domain.Integrations.Contract.References;

namespace SollaRix.Server.Domain.Integrations.Contract.Dtos;

public record IntegrationExperimentScriptDto
{
    public required Ref Ref { get; set; }
    public required string Name { get; set; }
    public required IntegrationScriptType Type { get; set; }
    public string? Description { get; set; }
    
    /// <summary>
    /// Optional initial temperature; null when not set.
    /// </summary>
    public IntegrationInitialScriptTemperatureDto? Temperature { get; set; }
}
