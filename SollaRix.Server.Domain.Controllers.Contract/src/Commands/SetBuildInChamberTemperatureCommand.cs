/*
 * Target temperature request for a controller's temperature controller. TemperatureControllerId is
 * get-only, so it is fixed at construction, while the other values may still be changed by object
 * initializers.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract.Commands;

[EntityInformation(Name = ControllerConstants.ControllerEntityType)]
public class SetBuildInChamberTemperatureCommand(Guid controllerId, Guid temperatureControllerId, double temperature, double? maximumSlope) : BaseCommand
{
    public Guid ControllerId { get; init; } = controllerId;
    public Guid TemperatureControllerId { get; } = temperatureControllerId;
    public double Temperature { get; init; } = temperature;
    /// <summary>
    /// Null when the caller gave no slope limit.
    /// </summary>
    public double? MaximumSlope { get; init; } = maximumSlope;
}
