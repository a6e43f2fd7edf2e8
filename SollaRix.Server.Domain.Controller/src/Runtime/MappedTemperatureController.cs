/*
 * Record naming a temperature controller by id and name together with its assignment mode and
 * type, all required at construction but settable afterwards.
 */
using NorraVio.Device.Messages.Controllers;

namespace SollaRix.Server.Domain.Controller.Runtime;

public record MappedTemperatureController
{
    public required Guid                                   TemperatureControllerId   { get; set; }
    public required string                                 TemperatureControllerName { get; set; }
    public required TemperatureControllerAssignmentModeDto AssignmentMode            { get; set; }
    public required TemperatureControllerTypeDto           Type                      { get; set; }
}
