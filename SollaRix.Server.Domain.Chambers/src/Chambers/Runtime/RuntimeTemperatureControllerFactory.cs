/*
 * Builds RuntimeTemperatureController instances and resolves the control script each one runs.
 * LoadScriptAsync either loads a stored script through the repository or creates a built-in script
 * in memory from a fixed Lua body and per-type limits. CreateAsync wraps that script's Lua in a
 * runtime, picks a scheduler, and passes connection-specific settings to the runtime. The returned
 * controller is not scheduled until its StartAsync is called.
 */
using System;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Chambers.Chambers.Runtime.Scripts;
using SollaRix.Server.Domain.Chambers.ChamberControlScripts;
using SollaRix.Server.Domain.Chambers.Models;
using SollaRix.Server.Utils.Server.Database;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime
{
    public class RuntimeTemperatureControllerFactory : IRuntimeTemperatureControllerFactory
    {
        private readonly ITemperatureControlScriptRepository _controlScriptRepository;
        /// <summary>
        /// The delegate fields are called on each CreateAsync call, so every controller gets
        /// whatever the delegates return at that moment.
        /// </summary>
        private readonly Func<BuiltInTemperatureControllerConnection, IBuiltInTemperatureControllerControl> _builtInTemperatureControllerControlFactory;
        private readonly Func<ILogger<RuntimeTemperatureController>> _loggerFactory;
        private readonly Func<INotificationService> _notificationServiceFactory;
        private readonly Func<ITemperatureControllerToControllerCrossDomainService> _channelControllerServiceFactory;
        private readonly Func<ITemperatureControllerToMeasurementCrossDomainService> _temperatureControllerToMeasurementServiceFactory;
        private readonly Func<TemperatureControllerSharedScheduler> _sharedSchedulerFactory;
        private readonly Func<TemperatureControllerScheduler> _schedulerFactory;
        
        /// <summary>
        /// Lua body for every built-in controller type: GetTemperature raises a Lua error instead
        /// of returning a value when the built-in controller reports it is not connected, and
        /// SetTemperature returns whatever the built-in controller's SetTemperature returns.
        /// </summary>
        private const string BuiltinTemperatureControllerLua = "function GetTemperature()\n    if builtin.TemperatureController:IsConnected() then\n        return builtin.TemperatureController:GetTemperature()\n    end\n\n    error(\"Temperature controller is not connected\")\nend\n\nfunction SetTemperature(temperature, slope)\n    return builtin.TemperatureController:SetTemperature(temperature, slope)\nend";

        public RuntimeTemperatureControllerFactory(
            Func<ILogger<RuntimeTemperatureController>> loggerFactory, Func<INotificationService> notificationServiceFactory,
            Func<TemperatureControllerSharedScheduler> sharedSchedulerFactory,
            ITemperatureControlScriptRepository controlScriptRepository,
            Func<ITemperatureControllerToControllerCrossDomainService> channelControllerServiceFactory,
            Func<ITemperatureControllerToMeasurementCrossDomainService> temperatureControllerToMeasurementServiceFactory,
            Func<BuiltInTemperatureControllerConnection, IBuiltInTemperatureControllerControl> builtInTemperatureControllerControlFactory,
            Func<TemperatureControllerScheduler> schedulerFactory)
        {
            _loggerFactory = loggerFactory;
            _notificationServiceFactory = notificationServiceFactory;
            _sharedSchedulerFactory = sharedSchedulerFactory;
            _controlScriptRepository = controlScriptRepository;
            _channelControllerServiceFactory = channelControllerServiceFactory;
            _temperatureControllerToMeasurementServiceFactory = temperatureControllerToMeasurementServiceFactory;
            _builtInTemperatureControllerControlFactory = builtInTemperatureControllerControlFactory;
            _schedulerFactory = schedulerFactory;
        }

        public Task<RuntimeTemperatureController> CreateAsync(TemperatureController temperatureController, TemperatureControlScript script)
        {
            // A null script, for example from a repository lookup that found nothing, stops
            // creation here.
            if (script == null)
            {
                throw new Exception("Temperature control control script not found");
            }
            
            var scriptRuntime = new TemperatureControllerLuaScriptRuntime(script.Lua);

            // TempController1 gets its own TemperatureControllerScheduler, and every other
            // controller uses the shared scheduler. This matches the 1-second and 5-second polling
            // intervals chosen in the controller constructor.
            var scheduler = temperatureController.TemperatureControlScript is BuiltInTemperatureControlScriptReference
                {
                    TemperatureControllerType: TemperatureControllerType.TempController1
                }
                ? (BasicSharedScheduler)_schedulerFactory()
                : _sharedSchedulerFactory();
            
            // Scheduler and ScriptRuntime are required members, so they must be set in this
            // initializer.
            var runtimeController = new RuntimeTemperatureController(_notificationServiceFactory(), _temperatureControllerToMeasurementServiceFactory(), script, temperatureController, _channelControllerServiceFactory())
            {
                Scheduler = scheduler,
                ScriptRuntime = scriptRuntime
            };

            // The runtime is configured after the controller holds it, so the controller uses the
            // same configured runtime object. A connection that is neither built-in nor network
            // gets neither setting.
            if (temperatureController.Connection is BuiltInTemperatureControllerConnection builtinConnection)
            {
                scriptRuntime.SetBuiltInTemperatureController(_builtInTemperatureControllerControlFactory(builtinConnection));
            }

            if (temperatureController.Connection is NetworkTemperatureControllerConnection nc)
            {
                scriptRuntime.SetNetworkSettings(new LuaNetworkTemperatureControllerConnectionSettings()
                {
                    ConnectionString = nc.ConnectionString
                });
            }
            
            return Task.FromResult(runtimeController);
        }

        /// <summary>
        /// The transaction is passed only to the repository lookup; built-in scripts are created
        /// without it.
        /// </summary>
        public async Task<TemperatureControlScript> LoadScriptAsync(TemperatureController temperatureController, SharedTransaction transaction)
        {
            switch (temperatureController.TemperatureControlScript)
            {
                case TemperatureControlScriptReference controlScriptReference:
                    return await _controlScriptRepository.LoadAsync(controlScriptReference.TemperatureControlScriptId, transaction).ConfigureAwait(false);
                case BuiltInTemperatureControlScriptReference tempControllerReference:
                    // Built-in scripts are created in memory on each call, with an empty
                    // description and limits that depend on the controller type.
                    return new TemperatureControlScript
                    {
                        Name = GetBuildInName(tempControllerReference.TemperatureControllerType),
                        Description = "",
                        Settings = GetSettings(tempControllerReference.TemperatureControllerType),
                        Lua = BuiltinTemperatureControllerLua
                    };
            }

            // Reached for any script reference type other than the two handled above.
            throw new Exception("Unknown temperature control script type");
        }

        private string GetBuildInName(TemperatureControllerType temperatureControllerType)
        {
            return temperatureControllerType switch
            {
                TemperatureControllerType.I16Chamber => "i16 Chamber",
                TemperatureControllerType.TempController1 => "Temp-Controller-1",
                TemperatureControllerType.Simulated => "Simulated",
                _ => throw new ArgumentOutOfRangeException(nameof(temperatureControllerType), temperatureControllerType, null)
            };
        }

        /// <summary>
        /// Only MinTemperature and MaxTemperature are enforced by SetTemperatureSetPointAsync; for
        /// example, a Simulated controller accepts setpoints from -10 to 100. The "Specified"
        /// values are set differently for each type: I16Chamber has no MaxSpecifiedTemperature and
        /// TempController1 has no MinSpecifiedTemperature.
        /// </summary>
        private TemperatureControllerScriptSettings GetSettings(TemperatureControllerType temperatureControllerType)
        {
            return temperatureControllerType switch
            {
                TemperatureControllerType.I16Chamber => new TemperatureControllerScriptSettings
                {
                    MaxTemperature = 80,
                    MinSpecifiedTemperature = 10,
                    MinTemperature = 0
                },
                TemperatureControllerType.TempController1 => new TemperatureControllerScriptSettings
                {
                    MaxTemperature = 500,
                    MaxSpecifiedTemperature = 400,
                    MinTemperature = 0
                },
                TemperatureControllerType.Simulated => new TemperatureControllerScriptSettings
                {
                    MaxTemperature = 100,
                    MaxSpecifiedTemperature = 90,
                    MinSpecifiedTemperature = 0,
                    MinTemperature = -10
                },
                _ => throw new ArgumentOutOfRangeException(nameof(temperatureControllerType), temperatureControllerType, null)
            };
        }
    }
}
