/*
 * Lets other domains drive and query temperature controllers through IControllerManager. Setpoint
 * changes travel as child commands of the caller's command context, and script notifications are
 * forwarded unchanged. Connection and temperature queries turn the manager's nullable answers into
 * a boolean or into exceptions.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Chambers.Chambers.Runtime;
using SollaRix.Server.Domain.Chambers.Chambers.Runtime.Scripts;
using SollaRix.Server.Domain.Controller.Runtime;
using SollaRix.Server.Domain.Controllers.Contract.Commands;

namespace SollaRix.Server.Domain.CrossDomain;

public class TemperatureControllerToControllerCrossDomainService : ITemperatureControllerToControllerCrossDomainService
{
    private IControllerManager _controllerManager;

    public TemperatureControllerToControllerCrossDomainService(IControllerManager controllerManager)
    {
        _controllerManager = controllerManager;
    }

    /// <summary>
    /// Wraps the setpoint command as a child of parentContext so it is handled within the caller's
    /// command context. A failed result is turned into an exception whose message names the
    /// controller, temperature controller and requested value.
    /// </summary>
    public async Task SetTemperatureAsync(Guid controllerId, Guid temperatureControllerId, double temperature, double? slope, ICommandContext parentContext)
    {
        var command = parentContext.CreateChildCommandFrom(new SetBuildInChamberTemperatureCommand(controllerId, temperatureControllerId, temperature, slope));
        (await _controllerManager.HandleAsync(command).ConfigureAwait(false)).ThrowOnError($"Set temperature controller setpoint failed for {controllerId}.{temperatureControllerId} = {temperature}");
    }

    public async Task SendTemperatureToScriptsAsync(Guid temperatureControllerId, double? setPointTemperature, double currentTemperature, double? slope)
    {
        await _controllerManager.SendTemperatureToScriptAsync(temperatureControllerId, setPointTemperature, currentTemperature, slope).ConfigureAwait(false);
    }

    public bool IsConnected(Guid controllerId)
    {
        // IsControllerConnected returns null for an unknown controller; here that counts as not
        // connected.
        return _controllerManager.IsControllerConnected(controllerId) ?? false;
    }

    /// <summary>
    /// Separates three failures: a null answer means an unknown controller, false means
    /// disconnected, and a missing state or temperature controller id raises
    /// TemperatureControllerException.
    /// </summary>
    public double GetTemperature(Guid controllerId, Guid temperatureControllerId)
    {
        var isConnected = _controllerManager.IsControllerConnected(controllerId);
        if (isConnected is null)
        {
            throw new Exception("Controller not found");
        }

        if (isConnected == false)
        {
            throw new Exception("Controller (and Temperature Controller) not connected");
        }

        // Any null link in the chain (no state, no temperature controller list, no matching id)
        // yields null and ends in the exception below.
        var temperature = _controllerManager.GetControllerState(controllerId)
                                            ?.TemperatureControllers?.FirstOrDefault(i =>
                                                i.TemperatureControllerId == temperatureControllerId)?.Temperature;

        if (temperature is null)
        {
            throw new TemperatureControllerException("Temperature controller not found");
        }

        return temperature.Value;
    }
}
