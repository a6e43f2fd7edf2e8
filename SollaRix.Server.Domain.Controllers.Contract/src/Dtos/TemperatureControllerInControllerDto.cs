/*
 * Describes one temperature controller within a controller; RuntimeControllerStateDto finds it by
 * TemperatureControllerId and overwrites its Temperature from patches.
 */
using SollaRix.Server.Utils.Common.Mapping;

namespace SollaRix.Server.Domain.Controllers.Contract.Dtos;

public record TemperatureControllerInControllerDto
{
    [Key]
    public required Guid TemperatureControllerId { get; set; }
    public required string TemperatureControllerName { get; set; }
    public double Temperature { get; set; }

    public double? SetPointTemperature { get; set; }
}
