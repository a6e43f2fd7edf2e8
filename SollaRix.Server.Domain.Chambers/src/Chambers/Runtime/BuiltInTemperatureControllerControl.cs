/*
 * Controls a temperature controller that sits inside another controller by passing every call to a
 * cross-domain service, keyed by the ids held in the connection. Reads go straight through.
 * SetTemperature wraps the change in a system command context, applies the changes on success and
 * rolls them back on failure.
 */
using System;
using System.Threading;
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Chambers.Chambers.Runtime.Scripts;
using SollaRix.Server.Domain.Chambers.Models;

namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime;

public class BuiltInTemperatureControllerControl : IBuiltInTemperatureControllerControl
{
    /// <summary>
    /// Supplies ControllerId for every call, and TemperatureControllerId for the reads and writes
    /// aimed at the inner controller.
    /// </summary>
    private readonly BuiltInTemperatureControllerConnection _connection;
    private readonly ITemperatureControllerToControllerCrossDomainService _temperatureControllerToControllerCrossDomainService;
    private readonly ISystemCommandContextService _systemCommandContextService;

    public BuiltInTemperatureControllerControl(BuiltInTemperatureControllerConnection connection, ITemperatureControllerToControllerCrossDomainService temperatureControllerToControllerCrossDomainService, ISystemCommandContextService systemCommandContextService)
    {
        _connection = connection;
        _temperatureControllerToControllerCrossDomainService = temperatureControllerToControllerCrossDomainService;
        _systemCommandContextService = systemCommandContextService;
    }

    public bool IsConnected()
    {
       return _temperatureControllerToControllerCrossDomainService.IsConnected(_connection.ControllerId);
    }

    public double GetTemperature()
    {
        return _temperatureControllerToControllerCrossDomainService.GetTemperature(_connection.ControllerId, _connection.TemperatureControllerId);
    }

    /// <summary>
    /// Returns true only on success. Every failure, including the timeout, is thrown as an
    /// exception instead of returning false.
    /// </summary>
    public bool SetTemperature(double temperature, double? slope)
    {
        // No cancellation token is passed, so the only limit on the set call is the 20-second wait
        // below.
        CommandContext<SystemCommand> commandContext = _systemCommandContextService.CreateSystemContext(nameof(BuiltInTemperatureControllerControl), CancellationToken.None);
        try
        {
            if (!_temperatureControllerToControllerCrossDomainService.SetTemperatureAsync(_connection.ControllerId, _connection.TemperatureControllerId, temperature, slope, commandContext)
                .Wait(TimeSpan.FromSeconds(20)))
            {
                throw new TimeoutException("The set temperature operation did not complete within 20 seconds.");
            }
            // Changes are applied only after the set call has finished, so a set that fails or
            // times out never reaches this step.
            _systemCommandContextService.ApplySystemCommandChangesAsync(commandContext).GetAwaiter().GetResult();
            return true;
        }
        catch (Exception)
        {
            // The TimeoutException thrown above is caught here too, so a timeout also triggers the
            // rollback before the exception is rethrown.
            _systemCommandContextService.RollbackSystemCommandChangesAsync(commandContext);
            throw;
        }
    }
}
