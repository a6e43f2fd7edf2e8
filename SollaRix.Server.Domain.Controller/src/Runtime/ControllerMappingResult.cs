/*
 * Groups the outcome of a controller mapping: cells added and removed, temperature controllers
 * added and removed, and assignments made and undone, with every list starting empty rather than
 * null.
 */
using NorraVio.Device.Messages.Controllers;

namespace SollaRix.Server.Domain.Controller.Runtime;

public record ControllerMappingResult
{
    public List<CellDto> Added { get; set; } = [];
    public List<CellDto> Removed { get; set; } = [];

    public List<MappedTemperatureController> AddedTemperatureController { get; set; } = [];
    public List<MappedTemperatureController> RemovedTemperatureController { get; set; } = [];

    public List<AssignedTemperatureController> AssignedTemperatureController { get; set; } = [];
    public List<AssignedTemperatureController> UnassignedTemperatureController { get; set; } = [];
}
