/*
 * Turns device DataCreated messages into measurement value lists. It finds the cell running a
 * script on the message's device and channel, picks that cell's running measurement for the
 * payload's file, splits the tab-separated data, and converts each field by the measurement's
 * declared type. A list flagged for saving goes to the injected stream handler first. Every
 * converted list is then written to each live-values channel writer gathered in the constructor.
 * If no cell or measurement is found, or the data cannot be split, the message is logged and
 * dropped.
 */
using System.Threading.Channels;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Infrastructure.Streams;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentExecutions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.SeriesExecution;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Streams.Measurements.MeasurementValues;

public class MeasurementValueDeviceHandler : IHandleDeviceEvent
{
    private readonly IHandleStream<MeasurementValueList> _dataHandler;
    private readonly IExperimentExecutionCache _experimentCache;
    private readonly ILogger<MeasurementValueDeviceHandler> _logger;
    /// <summary>
    /// Holds one writer per live channel provider, taken once at construction, so providers are not
    /// re-queried per message.
    /// </summary>
    private readonly IList<ChannelWriter<MeasurementValueList>> _measurementLiveChannelWriter = new List<ChannelWriter<MeasurementValueList>>();
    private readonly CancellationTokenSource _measurementValueCts = new();

    public MeasurementValueDeviceHandler(ILogger<MeasurementValueDeviceHandler> logger, IHandleStream<MeasurementValueList> dataHandler, IExperimentExecutionCache experimentCache, IEnumerable<ILiveValuesChannelProvider> liveChannels)
    {
        _logger = logger;
        _dataHandler = dataHandler;
        _experimentCache = experimentCache;


        foreach (var liveChannel in liveChannels)
        {
            _measurementLiveChannelWriter.Add(liveChannel.GetWriter());
        }
    }

    /// <summary>
    /// Tells the dispatcher which event type to route here; HandleAsync still type-checks because
    /// its parameter is the broader IDeviceEvent.
    /// </summary>
    public IEnumerable<Type> Types => new List<Type>
    {
        typeof (HeaderPayloadMessage<DataCreatedPayload>)
    };

    public async Task<DispatchResult> HandleAsync(IDeviceEvent @event)
    {
        if (@event is HeaderPayloadMessage<DataCreatedPayload> dataCreated)
        {
            _logger.LogTrace("Now dispatching DataCreatedPayload, file:{File}", dataCreated.Payload.File);
            await ProcessValueListAsync(dataCreated).ConfigureAwait(false);
        }

        // Other event types are ignored but still answered with the default result.
        return DispatchResult.Default;
    }

    private async Task ProcessValueListAsync(HeaderPayloadMessage<DataCreatedPayload> @event)
    {
        // Only a cell in the ScriptRunning state on this device and channel receives data; anything
        // else is dropped with a warning.
        var cell = _experimentCache.GetCell(@event.DeviceId, @event.ChannelId, CellExecutionStateEnum.ScriptRunning, false);
        if (cell == null)
        {
            _logger.LogWarning("Cannot find Started Cell. Data will be discarded. DeviceId:{DeviceId}, ChannelId:{ChannelId}", @event.DeviceId, @event.ChannelId);
            return;
        }

        Measurement? measurement;
        // The lookup by file name may throw; the exception is logged and the message dropped
        // instead of reaching the dispatcher.
        try
        {
            measurement = cell.GetRunningMeasurementFromCell(@event.Payload.File);
            if (measurement == null)
            {
                _logger.LogWarning("Cannot get Measurement from Cell using Filename. Data is discarded. FileName: {FileName} DeviceId:{DeviceId}, ChannelId:{ChannelId}", @event.Payload.File, @event.DeviceId, @event.ChannelId);
                return;
            }
        }
        catch (Exception exc)
        {
            _logger.LogError(exc, "Error trying to get Measurement from Payload.File, DeviceId:{DeviceId}, ChannelId:{ChannelId}", @event.DeviceId, @event.ChannelId);
            return;
        }


        string[] rawValues;
        // Split throws if Data is null; this guard turns that into a logged drop.
        try
        {
            rawValues = @event.Payload.Data.Split('\t');
        }
        catch (Exception exc)
        {
            _logger.LogError(exc, "Error trying to get Values from Payload.Data, DeviceId:{DeviceId}, ChannelId:{ChannelId}", @event.DeviceId, @event.ChannelId);
            return;
        }

        var values = new List<IMeasurementValue>();
        // The loop follows the declared types, not the raw fields. With three types, "1\t2" yields
        // two values and "1\t2\t3\t4" yields three, so extra fields are ignored and the list can
        // be shorter than MeasurementTypes.
        for (var i = 0; i < measurement.MeasurementTypes.Count; i++)
        {
            if (i < rawValues.Length)
            {
                var type = measurement.MeasurementTypes[i];
                var value = rawValues[i];
                values.Add(GetFieldValue(value, type));
            }
        }

        // StreamId is set to the measurement's id, which ties persisted and live values back to
        // that measurement.
        var convertedValueList = new MeasurementValueList
        {
            Created = @event.Created,
            EventId = @event.EventId,
            Values = values,
            MsgCount = @event.Payload.MsgCount,
            StreamId = measurement.MeasurementId,
            ShouldBeSaved = @event.Payload.Save == 1
        };

        // Only a Save value of exactly 1 persists; 0 or 2 skip this step. The persist call is
        // awaited before the live write, and its StreamResult is not inspected.
        if (convertedValueList.ShouldBeSaved)
        {
            await _dataHandler.HandleAsync(convertedValueList).ConfigureAwait(false);
        }

        // Live channels receive every converted list, whether it was saved or not.
        await WriteToLiveValueChannelsAsync(convertedValueList).ConfigureAwait(false);
    }

    private async Task WriteToLiveValueChannelsAsync(MeasurementValueList item)
    {
        try
        {
            _logger.LogTrace("Writing {Count} values to {NumberOfChannels} Live Channels for Measurement:{MeasurementId}",
                item.Values.Count, _measurementLiveChannelWriter.Count, item.StreamId);

            // Writers are awaited one after another, so a full bounded channel holds up the rest.
            // Because the catches sit outside the loop, an exception from one writer skips the
            // writers after it.
            foreach (var measurementLiveChannelWriter in _measurementLiveChannelWriter)
            {
                await measurementLiveChannelWriter.WriteAsync(item, _measurementValueCts.Token).ConfigureAwait(false);
            }
        }
        catch (TaskCanceledException)
        {
            _logger.LogWarning("Measurement Live Channel was canceled, MeasurementId:{MeasurementId}, EventId:{EventId}", item.StreamId, item.EventId);
        }
        catch (Exception exc)
        {
            // Writer errors are logged as warnings and not rethrown, so device event handling
            // continues.
            _logger.LogWarning(exc, "Live Channel encountered an error, MeasurementId:{MeasurementId}, EventId:{EventId}", item.StreamId, item.EventId);
        }
    }

    /// <summary>
    /// Parsing itself is left to the value classes. Text is trimmed. Timespan and Decimal swap
    /// commas for dots, so "1,5" becomes "1.5". Blank numeric fields become "0", and Integer text
    /// is passed on unchanged.
    /// </summary>
    private IMeasurementValue GetFieldValue(string value, MeasurementValueType typeEnum)
    {
        IMeasurementValue fieldValue;
        switch (typeEnum)
        {
            case MeasurementValueType.Text:
                fieldValue = new Contract.Infrastructure.Streams.Events.Values.StringMeasurementValue(value.Trim());
                break;
            case MeasurementValueType.Timespan:
                fieldValue = (string.IsNullOrWhiteSpace(value))
                    ? new Contract.Infrastructure.Streams.Events.Values.TimespanMeasurementValue("0")
                    : new Contract.Infrastructure.Streams.Events.Values.TimespanMeasurementValue(value.Replace(',', '.'));
                break;
            case MeasurementValueType.Decimal:
                fieldValue = (string.IsNullOrWhiteSpace(value))
                    ? new Contract.Infrastructure.Streams.Events.Values.DecimalMeasurementValue("0")
                    : new Contract.Infrastructure.Streams.Events.Values.DecimalMeasurementValue(value.Replace(',', '.'));
                break;
            case MeasurementValueType.Integer:
                fieldValue = (string.IsNullOrWhiteSpace(value))
                    ? new Contract.Infrastructure.Streams.Events.Values.IntegerMeasurementValue("0")
                    : new Contract.Infrastructure.Streams.Events.Values.IntegerMeasurementValue(value);
                break;
            default:
                // ProcessValueListAsync does not catch this, so an unknown value type propagates
                // out of HandleAsync.
                throw new ArgumentOutOfRangeException(nameof(typeEnum), typeEnum, null);
        }

        return fieldValue;
    }
}
