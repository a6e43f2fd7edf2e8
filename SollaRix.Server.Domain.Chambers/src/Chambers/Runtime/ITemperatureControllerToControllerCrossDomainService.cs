/*
 * Lets the temperature controller side reach the controller domain: it can command a temperature,
 * with an optional slope, under a parent command context; forward set point, current temperature
 * and slope to scripts; read a temperature; and check whether a controller is connected.
 */
using SollaRix.Server.Commands;

namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime;

public interface ITemperatureControllerToControllerCrossDomainService
{
    Task SetTemperatureAsync(Guid controllerId, Guid temperatureControllerId, double temperature, double? slope, ICommandContext parentContext);

    Task SendTemperatureToScriptsAsync(Guid temperatureControllerId, double? setPointTemperature, double currentTemperature, double? slope);

    double GetTemperature(Guid controllerId, Guid temperatureControllerId);

    bool IsConnected(Guid controllerId);
}
