/*
 * Exposes the device master-data HTTP API by mapping each route and verb to one injected command
 * or query handler. Query actions bind their filter or id object from route and query-string
 * values, await the matching handler with the request's cancellation token, and turn its result
 * into an HTTP response through ToActionResult. Command actions read the whole command from the
 * JSON body and pass it to its handler without a token. The controller holds no state beyond the
 * handler references set once in the constructor. No action validates, combines or reshapes a
 * result itself, so all behaviour lives in the handlers.
 */
using Microsoft.AspNetCore.Mvc;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.DeviceUpdate;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.DeviceConnections;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Queries.DeviceResponses;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.FreeDevices;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.FreeChannels;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.DeviceResponses;
using SollaRix.Server.Contract.Contexts.DeviceContext.Saga.DeviceChannelLogExecutions;
using SollaRix.Server.Contract.Connections.Discovery;
using SollaRix.Server.PatTester;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands;
using SollaRix.Server.Contract.Contexts.DeviceContext.Saga.ChannelInfos;
using SollaRix.Server.Contract.Contexts.DeviceContext.Saga.DeviceLogExecutions;
using SollaRix.Server.Services.Contexts.DeviceContext.ProcessManagers.ResetChannels;
using SollaRix.Server.Services.Contexts.DeviceContext.ProcessManagers.RestartDevice;

namespace SollaRix.Server.Controllers.DeviceContext;

/// <summary>
/// Without [ApiController], complex parameters with no source attribute bind from route, query
/// string and form values. Invalid models are not rejected with a 400 here, so each handler gets
/// whatever binding produced. The route resolves to api/masterdata/devices.
/// </summary>
[Produces("application/json")]
[Route("api/masterdata/[controller]")]
public class DevicesController : ControllerBase
{
    /// <summary>
    /// Each command and query has its own handler interface. To add an endpoint, add the field, the
    /// constructor parameter and the assignment together.
    /// </summary>
    private readonly IHandleCommand<CreateDeviceSettings> _createDeviceHandler;
    private readonly IHandleCommand<ChangeDeviceName> _changeDeviceNameHandler;
    private readonly IHandleCommand<ChangeDeviceConnectionSetting> _changeDeviceConnectionSettingHandler;
    private readonly IHandleCommand<ChangeNominalTemperature> _nominalTemperatureHandler;
    private readonly IHandleCommand<DeleteDeviceSettings> _deleteDeviceHandler;
    private readonly IHandleCommand<RenameChannel> _renameChannelHandler;
    /// <summary>
    /// The field name, the command type UpdateDevice and the route segment UpdateUpgrade all
    /// differ, so search by the command type to find every use of this handler.
    /// </summary>
    private readonly IHandleCommand<UpdateDevice> _updateUpgradeDeviceHandler;
    private readonly IHandleCommand<ShutDownDevice> _shutDownDeviceHandler;
    private readonly IHandleCommand<ResetChannel> _resetChannelHandler;
    private readonly IHandleCommand<RestartDevice> _restartDeviceHandler;
    private readonly IHandleCommand<EnableTransportMode> _transportModeHandler;
    /// <summary>
    /// Both this and the all-devices handler take GetFilteredQuery, so the free list and the full
    /// list accept the same filter shape and differ only in which handler the response type
    /// selects.
    /// </summary>
    private readonly IHandlePagedQuery<GetFilteredQuery, FreeDevice> _getAllFreeDevicesHandler;
    private readonly IHandlePagedQuery<GetFilteredQuery, DeviceResponse> _getAllDevicesHandler;
    /// <summary>
    /// This and the free-channels and single-channel handlers share GetSingleQuery. The container
    /// tells them apart only by the response type argument, so each needs its own registration.
    /// </summary>
    private readonly IHandleSingleQuery<GetSingleQuery, DeviceResponse> _getSingleDeviceHandler;
    private readonly IHandleSingleQuery<GetSingleQuery, FreeChannels> _getSingleFreeChannelsHandler;
    /// <summary>
    /// Keyed by GetFilteredQueryByResponseId, a different query type from the single-channel
    /// lookup, so listing channels and reading one channel never share a handler.
    /// </summary>
    private readonly IHandlePagedQuery<GetFilteredQueryByResponseId, ChannelInfo> _getChannels;
    private readonly IHandlePagedQuery<GetFilteredDiscoveredDevices, DiscoveredDevice> _getDiscoveredDevices;
    private readonly IHandlePagedQuery<GetFilteredDeviceLogQuery, DeviceLogDto> _getDeviceLogs;
    private readonly IHandlePagedQuery<GetFilteredChannelLogQuery, DeviceChannelLogDto> _getDeviceChannelLogs;
    /// <summary>
    /// Takes a plain GetQuery, which its action builds itself instead of binding one from the
    /// request.
    /// </summary>
    private readonly IHandlePagedQuery<GetQuery, TesterTypeItem> _testerTypeItems;
    private readonly IHandleSingleQuery<GetSingleQuery, ChannelInfo> _getChannel;
    private readonly IHandleSingleQuery<PasswordValidQuery, DevicePasswordValidResponse> _getPasswordValid;
    /// <summary>
    /// Resolves the handler from the query and response type pair at call time, not through a
    /// constructor dependency.
    /// </summary>
    private readonly IDynamicHandler _dynamicHandler;
        
    /// <summary>
    /// The container matches parameters by type, not by position. The order here differs from the
    /// field list without effect.
    /// </summary>
    public DevicesController(
        IHandleCommand<CreateDeviceSettings> createDeviceHandler,
        IHandleCommand<ChangeDeviceName> changeDeviceNameHandler,
        IHandleCommand<ChangeDeviceConnectionSetting> changeDeviceConnectionSettingHandler,
        IHandleCommand<DeleteDeviceSettings> deleteDeviceHandler,
        IHandleCommand<ChangeNominalTemperature> nominalTemperatureHandler,
        IHandleCommand<RenameChannel> renameChannelHandler,
        IHandleCommand<UpdateDevice> updateUpgradeDeviceHandler,
        IHandleCommand<ShutDownDevice> shutDownDeviceHandler,
        IHandleCommand<ResetChannel> resetChannelHandler,
        IHandleCommand<RestartDevice> restartDeviceHandler,
        IHandleCommand<EnableTransportMode> transportModeHandler,
        IHandlePagedQuery<GetFilteredQuery, FreeDevice> getAllFreeDevicesHandler, 
        IHandlePagedQuery<GetFilteredQuery, DeviceResponse> getAllDevicesHandler,
        IHandleSingleQuery<GetSingleQuery, DeviceResponse> getSingleDeviceHandler,
        IHandleSingleQuery<GetSingleQuery, FreeChannels> getSingleFreeChannelsHandler,
        IHandlePagedQuery<GetFilteredQueryByResponseId, ChannelInfo> getChannels,
        IHandlePagedQuery<GetFilteredDiscoveredDevices, DiscoveredDevice> getDiscoveredDevices,
        IHandlePagedQuery<GetFilteredDeviceLogQuery, DeviceLogDto> getDeviceLogs,
        IHandlePagedQuery<GetFilteredChannelLogQuery, DeviceChannelLogDto> getDeviceChannelLogs,
        IHandlePagedQuery<GetQuery, TesterTypeItem> testerTypeItems,
        IHandleSingleQuery<GetSingleQuery, ChannelInfo> getChannel,
        IHandleSingleQuery<PasswordValidQuery, DevicePasswordValidResponse> getPasswordValid,
        IDynamicHandler dynamicHandler)
    {
        // Plain assignments with no null checks. A handler the container cannot supply makes
        // activation of the controller fail before any action runs, not here.
        _createDeviceHandler = createDeviceHandler;
        _changeDeviceNameHandler = changeDeviceNameHandler;
        _changeDeviceConnectionSettingHandler = changeDeviceConnectionSettingHandler;
        _deleteDeviceHandler = deleteDeviceHandler;
        _nominalTemperatureHandler = nominalTemperatureHandler;
        _renameChannelHandler = renameChannelHandler;
        _updateUpgradeDeviceHandler = updateUpgradeDeviceHandler;
        _shutDownDeviceHandler = shutDownDeviceHandler;
        _resetChannelHandler = resetChannelHandler;
        _restartDeviceHandler = restartDeviceHandler;
        _transportModeHandler = transportModeHandler;
        _getAllFreeDevicesHandler = getAllFreeDevicesHandler;
        _getAllDevicesHandler = getAllDevicesHandler;
        _getSingleDeviceHandler = getSingleDeviceHandler;
        _getSingleFreeChannelsHandler = getSingleFreeChannelsHandler;
        _getChannels = getChannels;
        _getDiscoveredDevices = getDiscoveredDevices;
        _getDeviceLogs = getDeviceLogs;
        _getDeviceChannelLogs = getDeviceChannelLogs;
        _testerTypeItems = testerTypeItems;
        _getChannel = getChannel;
        _getPasswordValid = getPasswordValid;
        _dynamicHandler = dynamicHandler;
    }

    /// <summary>
    /// Clients call this URL segment as spelled, so renaming it changes the public route.
    /// </summary>
    [HttpGet("discovereredDevices")]
    [ProducesResponseType(typeof(PagedQueryResponse<DiscoveredDevice>), 200)]
    public async Task<IActionResult> Get(GetFilteredDiscoveredDevices query, CancellationToken token)
    {

        // This template has no route values, so every filter property comes from the query string
        // or form values. The request's CancellationToken is passed through so the handler can
        // observe a client disconnect. ConfigureAwait(false) changes nothing here because ASP.NET
        // Core runs actions without a SynchronizationContext.
        var result = await _getDiscoveredDevices.HandleAsync(query, token).ConfigureAwait(false);
        return this.ToActionResult(result);
    }

    /// <summary>
    /// This is a literal segment, so it wins over the {ResponseId} template. A request for this
    /// path never reaches the single-device action.
    /// </summary>
    [HttpGet("availableTesterTypes")]
    [ProducesResponseType(typeof(PagedQueryResponse<DiscoveredDevice>), 200)]
    public async Task<IActionResult> Get(CancellationToken token)
    {
        // A new, empty GetQuery is built on every call, and the action takes no query parameter.
        // Any query-string values a client sends are ignored, so this list cannot be filtered or
        // paged from the request.
        var query = new GetQuery();
        var result = await _testerTypeItems.HandleAsync(query, token).ConfigureAwait(false);
        return this.ToActionResult(result);
    }

    /// <summary>
    /// This is the bare collection route. A GET on api/masterdata/devices with only a query string
    /// lands here, while a single extra path segment goes to one of the literal or {ResponseId}
    /// actions.
    /// </summary>
    [HttpGet]
    [ProducesResponseType(typeof(PagedQueryResponse<DeviceInfo>), 200)]
    public async Task<IActionResult> Get(GetFilteredQuery query, CancellationToken token)
    {
        var result = await _getAllDevicesHandler.HandleAsync(query, token).ConfigureAwait(false);
        return this.ToActionResult(result);
    }

    /// <summary>
    /// Literal segments such as "free", "freechannels" and "discovereredDevices" take routing
    /// precedence over this parameter. Those paths never reach this action as a ResponseId.
    /// </summary>
    [HttpGet("{ResponseId}")]
    [ProducesResponseType(typeof(DeviceInfo), 200)]
    public async Task<IActionResult> Get(GetSingleQuery query, CancellationToken token)
    {

        // GET api/masterdata/devices/abc reaches this handler with the route value ResponseId set
        // to abc. Binding copies that value into a query property of the same name.
        var result = await _getSingleDeviceHandler.HandleAsync(query, token).ConfigureAwait(false);
        return this.ToActionResult(result);
    }

    /// <summary>
    /// This action uses the same filter type as the full device list. Only the handler injected for
    /// FreeDevice differs, so both lists accept identical query strings.
    /// </summary>
    [HttpGet("free")]
    [ProducesResponseType(typeof(PagedQueryResponse<FreeDevice>), 200)]
    public async Task<IActionResult> GetFree(GetFilteredQuery query, CancellationToken token)
    {
        var result = await _getAllFreeDevicesHandler.HandleAsync(query, token).ConfigureAwait(false);
        return this.ToActionResult(result);
    }
    
    /// <summary>
    /// There is no route value here, so this GetSingleQuery is filled only from query-string or
    /// form values. The other GetSingleQuery actions take their ids from the path instead.
    /// </summary>
    [HttpGet("freechannels")]
    [ProducesResponseType(typeof(FreeChannels), 200)]
    public async Task<IActionResult> GetFreeChannels(GetSingleQuery query, CancellationToken token)
    {
        var result = await _getSingleFreeChannelsHandler.HandleAsync(query, token).ConfigureAwait(false);
        return this.ToActionResult(result);
    }

    /// <summary>
    /// Two segments with channels second, so this route does not collide with the one-segment
    /// device routes. The first segment identifies the device whose channels are listed.
    /// </summary>
    [HttpGet("{ResponseId}/channels")]
    [ProducesResponseType(typeof(PagedQueryResponse<ChannelInfo>), 200)]
    public async Task<IActionResult> Get(GetFilteredQueryByResponseId query, CancellationToken token)
    {
        var result = await _getChannels.HandleAsync(query, token).ConfigureAwait(false);
        return this.ToActionResult(result);
    }

    /// <summary>
    /// This is the device-level log. In the channel-level log route, ResponseId names the channel
    /// instead and the device moves to DeviceId.
    /// </summary>
    [HttpGet("{ResponseId}/logs")]
    [ProducesResponseType(typeof(PagedQueryResponse<DeviceLogDto>), 200)]
    public async Task<IActionResult> GetLogs(GetFilteredDeviceLogQuery query, CancellationToken token)
    {
        var result = await _getDeviceLogs.HandleAsync(query, token).ConfigureAwait(false);
        return this.ToActionResult(result);
    }

    /// <summary>
    /// Example: GET api/masterdata/devices/d1/channels/c7/logs yields DeviceId d1 and ResponseId
    /// c7. C# overloading plays no part in routing, so the two GetLogs actions are told apart only
    /// by their templates.
    /// </summary>
    [HttpGet("{DeviceId}/channels/{ResponseId}/logs")]
    [ProducesResponseType(typeof(PagedQueryResponse<DeviceChannelLogDto>), 200)]
    public async Task<IActionResult> GetLogs(GetFilteredChannelLogQuery query, CancellationToken token)
    {
        var result = await _getDeviceChannelLogs.HandleAsync(query, token).ConfigureAwait(false);
        return this.ToActionResult(result);
    }

    /// <summary>
    /// This route has the same segments as the channel log route minus the trailing logs, so the
    /// two differ by segment count and never compete for a URL.
    /// </summary>
    [HttpGet("{DeviceId}/channels/{ResponseId}")]
    [ProducesResponseType(typeof(ChannelInfo), 200)]
    public async Task<IActionResult> GetChannels(GetSingleQuery query, CancellationToken token)
    {
        var result = await _getChannel.HandleAsync(query, token).ConfigureAwait(false);
        return this.ToActionResult(result);
    }
        
    /// <summary>
    /// With [FromBody], the command comes only from the JSON body. The {AggregateId} route value
    /// helps match the URL but is not copied into the command. The body's id therefore decides
    /// which device is restarted, even if the path names another.
    /// </summary>
    [HttpPost("{AggregateId}/restart")]
    [ProducesResponseType(typeof(CommandResult), 200)]
    public async Task<IActionResult> Post([FromBody] RestartDevice command)
    {
        // Commands get no CancellationToken, so an aborted request does not stop a restart,
        // shutdown or update already dispatched.
        var result = await _restartDeviceHandler.HandleAsync(command).ConfigureAwait(false);
        return ToActionResult(result);
    }

    /// <summary>
    /// As with restart, the handler sees only the identity carried in the body. The path segment
    /// only selects this action.
    /// </summary>
    [HttpPost("{AggregateId}/transportmode")]
    [ProducesResponseType(typeof(CommandResult), 200)]
    public async Task<IActionResult> Post([FromBody] EnableTransportMode command)
    {
        var result = await _transportModeHandler.HandleAsync(command).ConfigureAwait(false);
        return ToActionResult(result);
    }

    /// <summary>
    /// Nothing here checks device state before dispatching. Any ordering between restart, shutdown
    /// and transport mode on the same device is left to the handlers.
    /// </summary>
    [HttpPost("{AggregateId}/shutdown")]
    [ProducesResponseType(typeof(CommandResult), 200)]
    public async Task<IActionResult> Post([FromBody] ShutDownDevice command)
    {
        var result = await _shutDownDeviceHandler.HandleAsync(command).ConfigureAwait(false);
        return ToActionResult(result);
    }
    
    /// <summary>
    /// Channel commands put DeviceId and ResponseId in the path. Because only the body is bound,
    /// the command carries just the ids that the body supplies.
    /// </summary>
    [HttpPost("{DeviceId}/channels/{ResponseId}/name")]
    [ProducesResponseType(typeof(CommandResult), 200)]
    public async Task<IActionResult> Post([FromBody] RenameChannel command)
    {
        var result = await _renameChannelHandler.HandleAsync(command).ConfigureAwait(false);
        return ToActionResult(result);
    }

    /// <summary>
    /// Rename and reset share the same channel path. The last segment alone picks which handler
    /// runs.
    /// </summary>
    [HttpPost("{DeviceId}/channels/{ResponseId}/reset")]
    [ProducesResponseType(typeof(CommandResult), 200)]
    public async Task<IActionResult> Post([FromBody] ResetChannel command)
    {
        var result = await _resetChannelHandler.HandleAsync(command).ConfigureAwait(false);
        return ToActionResult(result);
    }

    /// <summary>
    /// Creation uses PUT on the collection root with no id in the URL. The identity is whatever the
    /// body carries.
    /// </summary>
    [HttpPut]
    [ProducesResponseType(typeof(CommandResult), 200)]
    public async Task<IActionResult> Put([FromBody] CreateDeviceSettings command)
    {
        // With no id in the URL, repeated PUTs of the same body each reach the handler. What
        // happens to an existing id depends entirely on that handler.
        var result = await _createDeviceHandler.HandleAsync(command).ConfigureAwait(false);
        return ToActionResult(result);
    }
        
    /// <summary>
    /// This renames the device itself. The channel rename uses the longer channel path and its own
    /// command type.
    /// </summary>
    [HttpPost("{AggregateId}/name")]
    [ProducesResponseType(typeof(CommandResult), 200)]
    public async Task<IActionResult> Post([FromBody] ChangeDeviceName command)
    {
        var result = await _changeDeviceNameHandler.HandleAsync(command).ConfigureAwait(false);
        return ToActionResult(result);
    }

    [HttpPost("{AggregateId}/connectionsetting")]
    [ProducesResponseType(typeof(CommandResult), 200)]
    public async Task<IActionResult> Post([FromBody] ChangeDeviceConnectionSetting command)
    {
        var result = await _changeDeviceConnectionSettingHandler.HandleAsync(command).ConfigureAwait(false);
        return ToActionResult(result);
    }

    /// <summary>
    /// Route matching ignores case by default, so ChangeNominalTemperature and
    /// changenominaltemperature reach the same action.
    /// </summary>
    [HttpPost("{AggregateId}/ChangeNominalTemperature")]
    [ProducesResponseType(typeof(CommandResult), 200)]
    public async Task<IActionResult> Post([FromBody] ChangeNominalTemperature command)
    {
        var result = await _nominalTemperatureHandler.HandleAsync(command).ConfigureAwait(false);
        return ToActionResult(result);
    }
    
    [HttpPost("{AggregateId}/UpdateUpgrade")]
    [ProducesResponseType(typeof(CommandResult), 200)]
    public async Task<IActionResult> Post([FromBody] UpdateDevice command)
    {
        var result = await _updateUpgradeDeviceHandler.HandleAsync(command).ConfigureAwait(false);
        return ToActionResult(result);
    }

    /// <summary>
    /// This is a read-only check exposed as GET with a query object. The DeviceId route value is
    /// offered to binding together with query-string values, so any further fields the check needs
    /// must come from the query string.
    /// </summary>
    [HttpGet("{DeviceId}/IsDevicePasswordValidForUpdate")]
    [ProducesResponseType(typeof(CommandResult), 200)]
    public async Task<IActionResult> GetIsDevicePasswordValidForUpdate(PasswordValidQuery query, CancellationToken token)
    {
        var result = await _getPasswordValid.HandleAsync(query, token).ConfigureAwait(false);

        return this.ToActionResult(result);
    }

    /// <summary>
    /// DELETE also reads its command from the body. An empty body leaves the command null, and
    /// without automatic 400 responses that null goes straight to the handler.
    /// </summary>
    [HttpDelete("{AggregateId}")]
    [ProducesResponseType(typeof(CommandResult), 200)]
    public async Task<IActionResult> Delete([FromBody] DeleteDeviceSettings command)
    {
        var result = await _deleteDeviceHandler.HandleAsync(command).ConfigureAwait(false);
        return ToActionResult(result);
    }

    [HttpGet("{DeviceId}/connectionState")]
    [ProducesResponseType(typeof(CommandResult), 200)]
    public async Task<IActionResult> GetConnectionState(DeviceConnectionStateQuery query, CancellationToken token)
    {
        // The two type arguments must match a query and response pair the dynamic handler can
        // resolve. The response type appears only in this call and in no field or constructor
        // parameter.
        var result = await _dynamicHandler.GetAsync<DeviceConnectionStateQuery, DeviceConnectionStateResponse>(query, token).ConfigureAwait(false);
        return this.ToActionResult(result);
    }
}
