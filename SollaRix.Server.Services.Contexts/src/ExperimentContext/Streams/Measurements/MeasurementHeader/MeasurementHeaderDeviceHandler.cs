/*
 * Reacts to header-created device events, which report a measurement file on a channel.
 * HandleAsync logs the event and calls PrepareMeasurementAsync. That method finds the running
 * experiment cell in the execution cache and pauses the device channel through its controller
 * connection. It then sends a PrepareFieldListForMeasurement command with a new measurement id
 * through the dynamic handler. Any other event type is ignored, and both paths return
 * DispatchResult.Default.
 */
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentExecutions;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Streams.Measurements.MeasurementHeader;

public class MeasurementHeaderDeviceHandler : IHandleDeviceEvent
{
    private readonly IDynamicHandler _dynamicHandler;
    private readonly IExperimentExecutionCache _experimentCache;
    private readonly IControllerCollection _controllerCollection;
    private readonly ILogger _logger;

    public MeasurementHeaderDeviceHandler(IControllerCollection controllerCollection,
        ILogger<MeasurementHeaderDeviceHandler> logger, IExperimentExecutionCache experimentCache,
        IDynamicHandler dynamicHandler)
    {
        _controllerCollection = controllerCollection;
        _logger = logger;
        _experimentCache = experimentCache;
        _dynamicHandler = dynamicHandler;
    }

    /// <summary>
    /// Registers only the header-created message type, which matches the single type check in
    /// HandleAsync.
    /// </summary>
    public IEnumerable<Type> Types => new List<Type>
        { typeof(HeaderPayloadMessage<HeaderCreatedPayload>) };

    public async Task<DispatchResult> HandleAsync(IDeviceEvent @event)
    {
        if (@event is HeaderPayloadMessage<HeaderCreatedPayload> message)
        {
            _logger.LogInformation(
                "Received device event of type HeaderCreatedPayload, Measurement:{File}",
                message.Payload.File);
            await PrepareMeasurementAsync(message).ConfigureAwait(false);
            return DispatchResult.Default;
        }

        return DispatchResult.Default;
    }


    private async Task PrepareMeasurementAsync(HeaderPayloadMessage<HeaderCreatedPayload> @event)
    {
        // Each header gets a fresh id, so each one starts a separate measurement. The id is made
        // before the cell lookup and is thrown away if no cell is found.
        var measurementId = Guid.NewGuid();

        // Only a cell in the ScriptRunning state is looked up; if none matches, the header is dropped
        // after logging and the channel is never paused.
        var cell = _experimentCache.GetCell(@event.DeviceId, @event.ChannelId, CellExecutionStateEnum.ScriptRunning, false);
        if (cell is null)
        {
            _logger.LogError("Cannot find started Experiment in Cache. Event :{@Event}", @event);
            return;
        }

        // The pause comes before the command is sent. If no connection exists, only an error is
        // logged and the command is still sent.
        await PauseDeviceStreamAsync(@event.ChannelId, @event.DeviceId).ConfigureAwait(false);
        // The launched script from the cell supplies the composer id for the command.
        var script = cell.GetLaunchedScriptFromCell();


        var command = @event.ToCommand<PrepareFieldListForMeasurement>(this);
        // The command is addressed to the cell's aggregate through ExperimentCellId, while the
        // device, channel and file details come from the event and its payload.
        command.AggregateId = cell.ExperimentCellId;
        command.MeasurementId = measurementId;
        command.DeviceId = @event.DeviceId;
        command.ComposerId = script.ComposerId;
        command.ChannelId = @event.ChannelId;
        command.File = @event.Payload.File;
        command.MsgCount = @event.Payload.MsgCount;
        command.Time = @event.Payload.Time;
        command.HeaderFields = ToHeaderFieldType(@event.Payload.FieldListType);
        command.IgnoreConcurrency = true;

        // The result from the dynamic handler is not checked, and any exception it throws passes
        // up through HandleAsync.
        await _dynamicHandler.HandleAsync(this, command).ConfigureAwait(false);
    }

    private async Task PauseDeviceStreamAsync(Guid channelId, Guid deviceId)
    {
        _logger.LogInformation(
            "{DeviceId}- Attempting pausing channel, then create Custom FieldList (if needed) and execute PrepareMeasurement",
            $"{deviceId}->{channelId}");
        var connection = _controllerCollection.GetConnection(deviceId);
        if (connection is not null)
        {
            await connection.PauseChannelAsync(channelId).ConfigureAwait(false);
        }
        else
        {
            _logger.LogError("Could not get Device with Id {DeviceId} from Controller-Collection", deviceId);
        }
    }

    /// <summary>
    /// Copies each payload header field into a command-side HeaderFieldType, keeping the field
    /// type, name and unit in the same order. An empty input gives an empty list.
    /// </summary>
    private List<HeaderFieldType> ToHeaderFieldType(IEnumerable<Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads.Types.HeaderFieldType>
        headerFieldTypes)
    {
        var result = new List<HeaderFieldType>();

        foreach (var headerFieldType in headerFieldTypes)
        {
            result.Add(new HeaderFieldType
            {
                FieldType = headerFieldType.FieldType,
                Name = headerFieldType.Name,
                Unit = headerFieldType.Unit
            });
        }

        return result;
    }
}
