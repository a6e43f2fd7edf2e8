/*
 * Exposes device control endpoints under api/device that forward each request to ControllerActor,
 * MaintenanceActor, the server manager or a bash executor. Reading the device state is a
 * request-reply call that waits for an answer. Resets, shutdown and factory reset are one-way
 * messages, so their Ok response only means the message was sent. The restart endpoints start
 * shell scripts without waiting for them.
 */
using NorraVio.Core.Actors;
using NorraVio.Core.Extensions;
using NorraVio.Core.Serialization;
using NorraVio.Device;
using NorraVio.Device.Commands;
using NorraVio.Device.Messages;
using NorraVio.Device.Messages.Requests;
using NorraVio.HardwareMonitor.Bash;
using NorraVio.Maintenance;
using NorraVio.Maintenance.Messages.Commands;
using NorraVio.Server;
using NorraVio.Server.SignalR;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace NorraVio.Controller
{
    [Route("api/device")]
    public class DeviceController : Microsoft.AspNetCore.Mvc.Controller
    {
        private readonly ControllerActor _controllerState;
        private readonly IServerManager _serverManager;
        private readonly Func<IBashExecute> _executorFactory;
        private readonly ILogger<DeviceController> _logger;
        private readonly MaintenanceActor _maintenanceActor;

        public DeviceController(
            ControllerActor controllerState,
            IServerManager serverManager,
            ILogger<DeviceController> logger,
            MaintenanceActor maintenanceActor,
            Func<IBashExecute> executorFactory)
        {
            _controllerState = controllerState;
            _serverManager = serverManager;
            _logger = logger;
            _maintenanceActor = maintenanceActor;
            _executorFactory = executorFactory;
        }

        [HttpGet]
        public async Task<IActionResult> GetDevice()
        {
            // AskAsync waits up to 30 seconds for the actor to reply with a CompleteControllerDto.
            var device = await _controllerState.AskAsync<GetDeviceState, NorraVio.Device.Messages.Messages.CompleteControllerDto>(new GetDeviceState(), TimeSpan.FromSeconds(30)).ConfigureAwait(false);
            // The reply is serialized with DefaultJsonSettings.JsonOptions rather than the
            // framework's default JSON settings.
            return Json(device, DefaultJsonSettings.JsonOptions);
        }

        [HttpPost("resetAll")]
        public async Task<IActionResult> ResetAll()
        {
            // TellAsync only delivers the command, so Ok is returned whether or not the channels
            // have actually been reset.
            await _controllerState.TellAsync(new ResetAllChannelsCommand()).ConfigureAwait(false);
            return Ok();
        }

        [HttpPost("restart-software")]
        public IActionResult RestartSoftware()
        {
            var executor = _executorFactory.Invoke();
            // nohup with a trailing & detaches the script and appends its output to
            // /tmp/nohup.log. The call is handed to DoNotWait instead of being awaited, so Ok
            // comes back right away whatever the script does.
            executor.ExecuteAsync("nohup /usr/bin/norravio/restart-software.sh &>> /tmp/nohup.log &", 100).DoNotWait(_logger, "Restart NORRAVIO Software");

            return Ok();
        }

        [HttpPost("restart")]
        public IActionResult Restart()
        {
            var executor = _executorFactory.Invoke();
            // Uses the same detached pattern as RestartSoftware, but runs the hardware restart
            // script.
            executor.ExecuteAsync("nohup /usr/bin/norravio/restart.sh &>> /tmp/nohup.log &", 100).DoNotWait(_logger, "Restart NORRAVIO Hardware");

            return Ok();
        }

        [HttpPost("shutdown")]
        public async Task<IActionResult> Shutdown()
        {
            // This is a one-way message to the maintenance actor; the actual shutdown happens
            // after the response has been sent.
            await _maintenanceActor.TellAsync(new ShutdownControllerCommand()).ConfigureAwait(false);
            return Ok();
        }

        [HttpPost("factoryreset")]
        public async Task<IActionResult> FactoryReset()
        {
            await _maintenanceActor.TellAsync(new FactoryResetAndRestartControllerCommand()).ConfigureAwait(false);
            return Ok();
        }

        [HttpPost("decoupleAll")]
        public async Task<IActionResult> DecoupleAll()
        {
            // Decoupling is awaited before KillAllConnections runs, so all servers are decoupled
            // before the static hub drops its SignalR connections.
            await _serverManager.DecoupleAllAsync().ConfigureAwait(false);
            ControllerHub.KillAllConnections();
            return Ok();
        }
    }
}
