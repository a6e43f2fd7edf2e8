/*
 * Describes one controller channel by id and name; its test cell and temperature controller are
 * optional.
 */
namespace SollaRix.Server.Domain.Integrations.Contract.Dtos;


public record IntegrationControllerChannelDto
{
    public required Guid Id   { get; init; }
    public required string Name { get; init; }
    public IntegrationControllerTestCellDto? Cell { get; init; }

    public IntegrationTemperatureControllerDto? TemperatureController { get; init; }
}
