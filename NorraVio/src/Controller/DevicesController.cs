/*
 * Serves the device's HTTP endpoints under api/device: it returns state snapshots and drives the
 * server connection, alias, reset, power and info reporting. The read endpoints hand back whatever
 * IDeviceState currently holds. Connect and disconnect write DTOs into that state, send a reply
 * through IDeviceInfoService and rename the device through IConnectionCollection. Restart and
 * shutdown first mark the device unavailable and then launch a shell script through an executor
 * made for that request.
 */
using System;
using System.Threading.Tasks;
using NorraVio.Controller.Collections;
using NorraVio.Controller.Collections.Dto.ControllerDevice;
using NorraVio.Device;
using NorraVio.Infrastructure;
using NorraVio.Infrastructure.Tools;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace NorraVio.Controller;

[Route("api/device")]
public class DevicesController : Microsoft.AspNetCore.Mvc.Controller
{
    private readonly IDeviceState _deviceState;
    private readonly IConnectionCollection _connectionCollection;
    private readonly ILogger<DevicesController> _logger;
    /// <summary>
    /// Called once per restart or shutdown request, so each script launch gets its own executor.
    /// </summary>
    private readonly Func<IBashExecute> _executorFactory;
    private readonly IDeviceInfoService _deviceInfoService;

    public DevicesController(IDeviceState deviceState, IConnectionCollection connectionCollection, ILogger<DevicesController> logger, Func<IBashExecute> executorFactory, IDeviceInfoService deviceInfoService)
    {
        _deviceState = deviceState;
        _connectionCollection = connectionCollection;
        _logger = logger;
        _executorFactory = executorFactory;
        _deviceInfoService = deviceInfoService;
    }

    [HttpGet("usbDevices")]
    public Task<IActionResult> GetUsbDevices()
    {
        return Task.FromResult<IActionResult>(Ok(_deviceState.UsbDevices));
    }

    [HttpGet]
    public Task<IActionResult> GetDevice()
    {
        return Task.FromResult<IActionResult>(Ok(_deviceState.Device));
    }

    [HttpPost("connect")]
    public async Task<IActionResult> ConnectToServer([FromBody] ServerConnectDto dto)
    {
        // When no server is registered, the DTO is stored first, then the connect response is
        // written, then the alias is applied.
        if (!_deviceState.DeviceStatus.IsConnectedToServer)
        {
            _logger.LogInformation("No Server is registered. Registering Server {Server}", dto.ServerUri);
            await _deviceState.WriteAsync(dto).ConfigureAwait(false);
            await _deviceInfoService.WriteServerConnectResponseToStreamAsync(dto.UniqueConnectionId, dto.ServerUri).ConfigureAwait(false);
            await _connectionCollection.ChangeAliasAsync(dto.DeviceAlias).ConfigureAwait(false);
            return Ok();
        }

        // A repeat connect from the already registered server is compared as an exact string. It
        // skips rewriting state but still re-sends the response and alias. A request from any
        // other server gets 409 Conflict.
        if (_deviceState.DeviceStatus.ConnectedServer.ToString() == dto.ServerUri)
        {
            await _deviceInfoService.WriteServerConnectResponseToStreamAsync(dto.UniqueConnectionId, dto.ServerUri).ConfigureAwait(false);
            await _connectionCollection.ChangeAliasAsync(dto.DeviceAlias).ConfigureAwait(false);
            return Ok();
        }

        return Conflict();
    }

    [HttpPost("disconnect")]
    public async Task<IActionResult> DisconnectFromServer()
    {
        // Runs whether or not a server was connected, and always sets the alias to the literal
        // "Disconnected".
        await _deviceState.WriteAsync(new ServerDisconnectDto()).ConfigureAwait(false);
        await _connectionCollection.ChangeAliasAsync("Disconnected").ConfigureAwait(false);
        return Ok();
    }

    [HttpPost("resetAll")]
    public Task<IActionResult> ResetAll()
    {
        // The reset is started in the background and the request is not held open for it. Its
        // outcome and any exception never reach this response.
        _ = Task.Run(() => _connectionCollection.ResetAllAsync());

        return Task.FromResult<IActionResult>(Ok());
    }

    [HttpPost("restart")]
    public async Task<IActionResult> Restart()
    {
        // The unavailable mark is awaited before the script starts, so the state changes before
        // the script runs.
        await _deviceState.ForceUnavailableAsync().ConfigureAwait(false);
        var bashExecute = _executorFactory();
        // ExecuteAsync is not awaited, so Ok is returned while the script is still running.
        bashExecute.ExecuteAsync("nohup /usr/bin/norravio/restart.sh", 4000);
        return Ok();
    }

    [HttpPost("shutdown")]
    public async Task<IActionResult> Shutdown()
    {
        await _deviceState.ForceUnavailableAsync().ConfigureAwait(false);
        var bashExecute = _executorFactory.Invoke();
        bashExecute.ExecuteAsync("nohup /usr/bin/norravio/shutdown.sh", 4000);
        return Ok();
    }

    [HttpPost("deviceInfo")]
    public async Task<IActionResult> DeviceInfo()
    {
        await _deviceInfoService.WriteDeviceInfoToStreamAsync().ConfigureAwait(false);
        return Ok();
    }

    [HttpPost("changeAlias")]
    public async Task<IActionResult> ChangeAlias([FromBody] ChangeDeviceAliasDto dto)
    {
        // The requested alias is logged before the change is attempted.
        _logger.LogInformation("Trying to set DeviceAlias to {NewAlias}", dto.DeviceAlias);
        await _connectionCollection.ChangeAliasAsync(dto.DeviceAlias).ConfigureAwait(false);
        return Ok();
    }
}
