/*
 * Mutable record tying a test cell id and build number to an optional channel and temperature
 * controller.
 */
namespace SollaRix.Server.Domain.Integrations.Contract.Dtos;

public record IntegrationExperimentTestCellDto
{
    public required Guid TestCellId { get; set; } 
    public required int CellBuild { get; set; }
    public IntegrationChannelDto? Channel { get; set; }
    public IntegrationTemperatureControllerDto? TemperatureController { get; set; }
}
