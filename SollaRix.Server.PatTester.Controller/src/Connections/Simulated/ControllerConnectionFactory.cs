/*
 * Builds controller connections from one set of injected services, for either the SignalR-backed
 * controller or the in-memory simulator. The constructor only stores its dependencies, and each
 * Create method builds a new connection on every call. Both kinds of connection receive the
 * scheduler factory and a lambda that returns the subscription logger, so a fresh
 * ControllerScriptDataStreamScheduler can be made whenever one is needed. Only simulated
 * connections receive the LuaSimulatorSharedScheduler, and every simulated connection from one
 * factory instance shares that same object.
 */
using SollaRix.Server.PatTester.Controller.Connections;
using SollaRix.Server.Domain.Controller.Discovery;
using SollaRix.Server.Domain.Controller.Runtime;
using SollaRix.Server.Domain.Controller.Runtime.Connection;
using SollaRix.Server.Domain.Controller.Settings;
using SollaRix.Server.Domain.Controller.Versions;
using SollaRix.Server.Domain.Scripts.LuaScripts.Simulators;
using NorraVio.Device.Messages.Controllers;
using NorraVio.Device.Messages.Controllers.Commands;
using NorraVio.Device.Messages.Other;
using NorraVio.Device.Messages.Scripts.Commands;
using Microsoft.Extensions.Logging;


namespace SollaRix.Server.PatTester.Controller.Connections.Simulated;

public class ControllerConnectionFactory : IControllerConnectionFactory
{
    private readonly ILogger<SignalRControllerConnection> _signalRLogger;
    private readonly ILogger<ControllerStreamDataSubscription> _subscriptionLogger;
    private readonly IControllerDiscovery _controllerDiscovery;
    private readonly IControllerVersionNumbers _controllerVersionNumbers;
    private readonly ControllerConnectionSettings _connectionSettings;
    private readonly Func<ControllerScriptDataStreamScheduler> _schedulerFactory;
    private readonly LuaSimulatorSharedScheduler _scheduler;

    public ControllerConnectionFactory(ILogger<SignalRControllerConnection> signalRLogger,
        ILogger<ControllerStreamDataSubscription> subscriptionLogger,
        IControllerDiscovery controllerDiscovery, IControllerVersionNumbers controllerVersionNumbers,
        Func<ControllerScriptDataStreamScheduler> schedulerFactory, ControllerConnectionSettings connectionSettings,
        LuaSimulatorSharedScheduler scheduler)
    {
        _signalRLogger = signalRLogger;
        _subscriptionLogger = subscriptionLogger;
        _controllerDiscovery = controllerDiscovery;
        _controllerVersionNumbers = controllerVersionNumbers;
        _schedulerFactory = schedulerFactory;
        _connectionSettings = connectionSettings;
        _scheduler = scheduler;
    }

    /// <summary>
    /// Each call returns a new connection. The subscription logger is handed over as a lambda that
    /// always returns the same stored logger.
    /// </summary>
    public IControllerConnection CreateSignalRConnection()
    {
        return new SignalRControllerConnection(_signalRLogger, _controllerDiscovery, _controllerVersionNumbers,
            _connectionSettings, () => _subscriptionLogger, _schedulerFactory);
    }

    /// <summary>
    /// The SignalR-typed logger also serves as the simulated connection's general Logger. The
    /// shared scheduler is passed by reference, so scripts on all simulated connections from this
    /// factory run on one scheduler.
    /// </summary>
    public IControllerConnection CreateSimulatedConnection()
    {
        return new SimulatedControllerConnection(this._schedulerFactory, () => this._subscriptionLogger)
        {
            Logger = this._signalRLogger, Scheduler = this._scheduler,
        };
    }
}
