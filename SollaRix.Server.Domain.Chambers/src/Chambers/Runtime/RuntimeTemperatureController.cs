/*
 * Runs one temperature controller on a timer: each scheduler tick reads the current temperature
 * through the Lua script runtime, forwards the reading to other scripts, and applies any new
 * setpoint supplied by the measurement domain. SetPoint, LastTemperature and ErrorReason are
 * shared state that the tick, the public setpoint and read methods, and the error back-off all
 * use. Scheduler must be set before StartAsync registers the instance, and DisposeAsync
 * unregisters it. Failures are recorded in ErrorReason and reported through notifications instead
 * of being thrown to the scheduler.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Chambers.ChamberControlScripts;
using SollaRix.Server.Utils.Common;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Domain.Chambers.Chambers.Runtime.Scripts;
using SollaRix.Server.Domain.Chambers.Models;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime
{
    public class RuntimeTemperatureController : IAsyncDisposable, IScheduledProcessor
    {
        private readonly INotificationService _notificationService;
        private readonly ITemperatureControllerToMeasurementCrossDomainService _temperatureControllerToMeasurementCrossDomainService;
        private readonly ITemperatureControllerToControllerCrossDomainService _temperatureControllerToControllerCrossDomainService;
        /// <summary>
        /// Starts at MinValue so the first ProcessAsync call passes the interval check at once.
        /// </summary>
        private DateTimeOffset _lastRun = DateTimeOffset.MinValue;
        /// <summary>
        /// While ErrorReason is set, ticks are throttled to this interval instead of _interval.
        /// </summary>
        private readonly TimeSpan _errorInterval = TimeSpan.FromSeconds(30);
        private readonly TimeSpan _interval;
        private bool _isConnected;

        public TemperatureControlScript Script { get; }

        public TemperatureController TemperatureController { get; }
        
        public required BasicSharedScheduler Scheduler { get; init; }
        
        public TemperatureControllerSetPoint? SetPoint { get; set; }
        
        public TemperatureControllerTemperatureResult? LastTemperature { get; set; }

        /// <summary>
        /// Declared required, but ProcessAsync and the read and set methods still check it for
        /// null.
        /// </summary>
        public required TemperatureControllerLuaScriptRuntime ScriptRuntime { get; set; }
        
        public Reason? ErrorReason { get; set; }


        public RuntimeTemperatureController(
            INotificationService notificationService,
            ITemperatureControllerToMeasurementCrossDomainService temperatureControllerToMeasurementCrossDomainService,
            TemperatureControlScript script,
            TemperatureController temperatureController,
            ITemperatureControllerToControllerCrossDomainService temperatureControllerToControllerCrossDomainService)
        {
            Script = script;
            TemperatureController = temperatureController;
            // The built-in TempController1 is polled every second and every other controller every
            // 5 seconds; the factory chooses its scheduler with the same pattern match.
            _interval = temperatureController.TemperatureControlScript is BuiltInTemperatureControlScriptReference
            {
                TemperatureControllerType: TemperatureControllerType.TempController1
            }
                ? TimeSpan.FromSeconds(1)
                : TimeSpan.FromSeconds(5);
            _notificationService = notificationService;
            _temperatureControllerToMeasurementCrossDomainService = temperatureControllerToMeasurementCrossDomainService;
            _temperatureControllerToControllerCrossDomainService = temperatureControllerToControllerCrossDomainService;
        }

        /// <summary>
        /// Changed only by SetConnectionStateManually; ProcessAsync never updates it.
        /// </summary>
        public bool IsConnected => _isConnected;

        public Task StartAsync()
        {
            // Relies on the required Scheduler property that the factory sets in its object
            // initializer.
            Scheduler.Register(this);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Every path returns false, including the success path.
        /// </summary>
        public async Task<bool> ProcessAsync()
        {
            // Runs only when strictly more than the current interval has passed since _lastRun;
            // for example, after a failure at t=0 the next attempt happens on the first tick after
            // t=30 s.
            if (ScriptRuntime is not null
                && (DateTimeOffset.Now - _lastRun) > (ErrorReason is null ? _interval : _errorInterval))
            {
                try
                {
                    // Throws when the read fails, and the catch below then skips forwarding the
                    // reading and checking for a new setpoint.
                    PullTemperatureFromChamber();
                    if (LastTemperature is not null)
                    {
                        await SendToScriptAsync(LastTemperature).ConfigureAwait(false);
                    }

                    await _notificationService.NotifyOnUpdateAsync("TemperatureController", TemperatureController.Id, "Pulled temperate").ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    ErrorReason = e.GetExceptionReason("Failed to pull temperature from chamber");
                    _lastRun = DateTimeOffset.Now;
                    await _notificationService.NotifyOnUpdateAsync("TemperatureController", TemperatureController.Id, "Temperate pull error").ConfigureAwait(false);
                    return false;
                }
                
                try
                {
                    // _lastRun is updated after both steps succeed and also after a failure, so
                    // the error interval decides when the next attempt runs.
                    await CheckForNextTemperatureAsync().ConfigureAwait(false);
                    _lastRun = DateTimeOffset.Now;
                    await _notificationService.NotifyOnUpdateAsync("TemperatureController", TemperatureController.Id, "Temperate pulled").ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    ErrorReason = e.GetExceptionReason("Failed to check and set next setpoint.");
                    _lastRun = DateTimeOffset.Now;
                    await _notificationService.NotifyOnUpdateAsync("TemperatureController", TemperatureController.Id, "Temperate check and set error").ConfigureAwait(false);
                    return false;
                }
                
                
                // Clearing the reason only after both steps succeed returns polling to the normal
                // interval.
                ErrorReason = null;
            }

            return false;
        }

        private async Task CheckForNextTemperatureAsync()
        {
            // The current SetPoint is passed in, and a null result means there is nothing to
            // apply.
            var request = _temperatureControllerToMeasurementCrossDomainService.GetNextSetPoint(TemperatureController.Id, SetPoint);
            if (request is not null)
            {
                // A request is applied only when there is no setpoint yet, the temperature differs
                // by IsSameTemperatureAs, or RequestedAt changed, so repeating the same request
                // does not call the runtime again.
                if (SetPoint is null || 
                    SetPoint.Temperature.IsSameTemperatureAs(request.Value.Setpoint) == false ||
                    SetPoint.RequestedAt != request.Value.RequestedAt)
                {
                    var previousSetPoint = SetPoint;
                    var applied = false;
                    // SetTemperatureSetPointAsync replaces SetPoint before the runtime call; if
                    // the runtime returns false or throws, the previous value is restored, and any
                    // exception still reaches the second catch in ProcessAsync.
                    try
                    {
                        applied = await SetTemperatureSetPointAsync(request.Value).ConfigureAwait(false);
                    }
                    finally
                    {
                        if (!applied)
                        {
                            SetPoint = previousSetPoint;
                        }
                    }
                }
            }
        }

        private async Task SendToScriptAsync(TemperatureControllerTemperatureResult lastTemperature)
        {
            await _temperatureControllerToControllerCrossDomainService.SendTemperatureToScriptsAsync(TemperatureController.Id, lastTemperature.SetPointTemperature,
                lastTemperature.CurrentTemperature, lastTemperature.Slope).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds LastTemperature from a live runtime read plus the current setpoint and slope;
        /// both are null when no setpoint exists.
        /// </summary>
        private void PullTemperatureFromChamber()
        {
            try
            {
                if (ScriptRuntime == null)
                {
                    throw new InvalidOperationException("ScriptRuntime is not set");
                }

                var currentTemperature = ScriptRuntime.GetTemperature();

                if (SetPoint is null)
                {
                    LastTemperature = new TemperatureControllerTemperatureResult()
                    {
                        Time = DateTimeOffset.Now,
                        SetPointTemperature = SetPoint?.Temperature,
                        CurrentTemperature = currentTemperature,
                        Slope = SetPoint?.MaximumSlope
                    };
                }
                else
                {
                    LastTemperature = new TemperatureControllerTemperatureResult()
                    {
                        Time = DateTimeOffset.Now,
                        SetPointTemperature = SetPoint.Temperature,
                        CurrentTemperature = currentTemperature,
                        Slope = SetPoint.MaximumSlope
                    };
                }
            }
            catch (Exception ex)
            {
                // Clearing the reading on failure keeps a stale value from being read through
                // LastTemperature.
                LastTemperature = null;
                throw;
            }
        }

        /// <summary>
        /// Both bounds are inclusive: with the built-in I16Chamber settings (0 to 80), 80 is
        /// accepted and 81 throws before SetPoint changes. SetPoint is recorded before the runtime
        /// call, and the runtime's boolean is returned. Callers outside
        /// CheckForNextTemperatureAsync keep the new SetPoint even if that result is false.
        /// </summary>
        public ValueTask<bool> SetTemperatureSetPointAsync(RequestedTemperatureByScriptOrUser request)
        {
            if (request.Setpoint < Script.Settings.MinTemperature)
            {
                throw new TemperatureControllerException($"Denied requested temperature controller setpoint {request.Setpoint} that is below the min value of {Script.Settings.MinTemperature}.");
            }
            
            if (request.Setpoint > Script.Settings.MaxTemperature)
            {
                throw new TemperatureControllerException($"Denied requested temperature controller setpoint {request.Setpoint} that is above the max value of {Script.Settings.MaxTemperature}.");
            }
            
            SetPoint = new TemperatureControllerSetPoint()
            {
                Temperature = request.Setpoint,
                MaximumSlope = request.MaximumSlope,
                RequestedAt = request.RequestedAt,
                Time = DateTimeOffset.Now
            };
            
            if (ScriptRuntime == null)
            {
                throw new InvalidOperationException("ScriptRuntime is not set");
            }
            
            return ValueTask.FromResult(ScriptRuntime.SetTemperature(request.Setpoint, request.MaximumSlope));
        }

        /// <summary>
        /// Reads synchronously on the caller's thread, outside the tick throttling, and overwrites
        /// LastTemperature that ProcessAsync also uses.
        /// </summary>
        public Task<TemperatureControllerTemperatureResult> GetTemperatureAsync()
        {
            PullTemperatureFromChamber();
            return Task.FromResult(LastTemperature ?? throw new Exception(""));
        }
        
        public ValueTask DisposeAsync()
        {
            Scheduler.Unregister(this);
            return ValueTask.CompletedTask;
        }

        public void SetConnectionStateManually(bool isConnected)
        {
            _isConnected = isConnected;
        }
        
        /// <summary>
        /// Returns a copy of the runtime log, or an empty array when there is no runtime.
        /// </summary>
        public string[] GetLog()
        {
            return ScriptRuntime?.Log.ToArray() ?? [];
        }
    }
}
