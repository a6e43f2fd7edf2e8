/*
 * Holds optional text for the electrolyte, electrodes 1, 2 and R, and the insulation sleeve.
 */
namespace SollaRix.Server.Domain.Controllers.Contract.Dashboard.Dtos;

public record DashboardCompositionDto
{
    public string? Electrolyte { get; init; }
    public string? Electrode1 { get; init; }
    public string? Electrode2 { get; init; }
    public string? ElectrodeR { get; init; }
    public string? InsulationSleeve { get; init; }
}
