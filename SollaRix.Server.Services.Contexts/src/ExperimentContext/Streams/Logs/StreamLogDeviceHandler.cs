/*
 * Turns controller log events from devices into stored log records. HandleAsync matches the
 * event's concrete message type and sends it to one of four CreateAsync overloads. Each overload
 * builds an entry, takes its stream id from the experiment execution cache for the event's
 * channel, and hands it to an injected stream handler. Message-created events from the main board
 * go to the channel device log handler, and every other handled event becomes a StreamLogEntry.
 * The Types list and the switch cover the same four message types.
 */
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads;
using SollaRix.Server.Contract.Contexts.DeviceContext.Streams.DeviceLog;
using SollaRix.Server.Contract.Infrastructure.Streams;
using SollaRix.Server.Contract.Logging;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentExecutions;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Streams.Logs;

public class StreamLogDeviceHandler : IHandleDeviceEvent
{
    private readonly IHandleStream<StreamLogEntry> _streamLogHandler;
    private readonly IHandleStream<ChannelDeviceLogEntry> _channelDeviceLogHandler;
    private readonly ILogger _logger;
    private readonly IExperimentExecutionCache _experimentCache;

    public StreamLogDeviceHandler(ILogger<StreamLogDeviceHandler> logger, IExperimentExecutionCache experimentCache,
        IHandleStream<StreamLogEntry> streamLogHandler, IHandleStream<ChannelDeviceLogEntry> channelDeviceLogHandler)
    {
        _logger = logger;
        _experimentCache = experimentCache;
        _streamLogHandler = streamLogHandler;
        _channelDeviceLogHandler = channelDeviceLogHandler;
    }

    /// <summary>
    /// A new list is built on each read. It names the four message types this handler takes, which
    /// match the switch cases in HandleAsync.
    /// </summary>
    public IEnumerable<Type> Types => new List<Type>
    {
        typeof(HeaderPayloadMessage<MessageCreatedPayload>),
        typeof(HeaderPayloadMessage<InvalidPayload>),
        typeof(HeaderPayloadMessage<UnknownPayload>),
        typeof(HeaderPayloadMessage<PgStatChangedPayload>)
    };

    /// <summary>
    /// Always returns DispatchResult.Default, whether the entry was stored, skipped or unmatched.
    /// The StreamResult from the stream handler is awaited only as a Task and is discarded.
    /// </summary>
    public async Task<DispatchResult> HandleAsync(IDeviceEvent @event)
    {
        switch (@event)
        {
            case HeaderPayloadMessage<MessageCreatedPayload> message:
                await CreateAsync(message).ConfigureAwait(false);
                break;
            case HeaderPayloadMessage<InvalidPayload> payload:
                await CreateAsync(payload).ConfigureAwait(false);
                break;
            case HeaderPayloadMessage<UnknownPayload> unknownMessage:
                await CreateAsync(unknownMessage).ConfigureAwait(false);
                break;
            case HeaderPayloadMessage<PgStatChangedPayload> pgstatMessage:
                await CreateAsync(pgstatMessage).ConfigureAwait(false);
                break;
            default:
                // An event outside the four types is only logged at error level and nothing is
                // stored.
                _logger.LogError("Received unwanted Message of Type: {Type}, Event: {@Event}", @event.GetType(), @event);
                break;
        }
        return DispatchResult.Default;
    }

    /// <summary>
    /// An unknown payload becomes a WARNING entry holding the raw header and payload content, with
    /// a message count of zero and an empty time. Its Created value is the server's clock at
    /// handling time.
    /// </summary>
    private Task CreateAsync(HeaderPayloadMessage<UnknownPayload> @event)
    {
        var streamLogEntry = new StreamLogEntry
        {
            StreamId = _experimentCache.GetLogMeasurementIdForChannel(@event.ChannelId),
            Created = DateTimeOffset.Now,
            EventId = @event.EventId,
            Message = "Header : " + @event.Header + ", Payload : " +
                      @event.Payload.Content,
            MessageCount = 0,
            Time = string.Empty,
            Severity = "WARNING"
        };

        return _streamLogHandler.HandleAsync(streamLogEntry);
    }

    /// <summary>
    /// An invalid payload becomes an ERROR entry that joins the payload content and its error text.
    /// The count is zero and the time is empty, as for unknown payloads.
    /// </summary>
    private Task CreateAsync(HeaderPayloadMessage<InvalidPayload> @event)
    {
        var streamLogEntry = new StreamLogEntry
        {
            StreamId = _experimentCache.GetLogMeasurementIdForChannel(@event.ChannelId),
            Created = DateTimeOffset.Now,
            EventId = @event.EventId,
            Message = "Content : " + @event.Payload.Content + ", Error : " + @event.Payload.Error,
            Time = string.Empty,
            MessageCount = 0,
            Severity = "ERROR"
        };

        return _streamLogHandler.HandleAsync(streamLogEntry);
    }

    /// <summary>
    /// A PGSTAT entry flattens six state fields into one line of text, keeps the device's time
    /// string and parses the device's message count.
    /// </summary>
    private Task CreateAsync(HeaderPayloadMessage<PgStatChangedPayload> @event)
    {
        // A missing or non-numeric MsgCount leaves msgCount at 0 instead of throwing. For example,
        // "12" gives 12 and "abc" gives 0.
        int.TryParse(@event.Payload.MsgCount, out var msgCount);

        var streamLogEntry = new StreamLogEntry
        {
            StreamId = _experimentCache.GetLogMeasurementIdForChannel(@event.ChannelId),
            Created = DateTimeOffset.Now,
            EventId = @event.EventId,
            Message = $"GStat:{@event.Payload.GStat}, CurrentRange:{@event.Payload.CurrentRange}, " +
                      $"BandwidthRange:{@event.Payload.BandwidthRange}, " +
                      $"ConnectionMatrix:{@event.Payload.ConnectionMatrix}, " +
                      $"PStatSetVolt: {@event.Payload.PStatSetVolt}, GStatSetAmpere:{@event.Payload.GStatSetAmpere}",
            MessageCount = msgCount,
            Severity = "PGSTAT",
            Time = @event.Payload.Time
        };

        return _streamLogHandler.HandleAsync(streamLogEntry);
    }

    /// <summary>
    /// Matches the text case-insensitively, so "warning" and "Warning" both give Warning. Any other
    /// text, such as "DEBUG" or "TRACE", falls through to Debug.
    /// </summary>
    private LogSeverity ToLogSeverity(string severity)
    {
        return severity.ToUpperInvariant() switch
        {
            "ERROR" => LogSeverity.Error,
            "WARNING" => LogSeverity.Warning,
            "INFO" => LogSeverity.Info,
            _ => LogSeverity.Debug
        };
    }

    private Task CreateAsync(HeaderPayloadMessage<MessageCreatedPayload> @event)
    {
        // Messages from the main board (the debug channel) go to the channel device log with a parsed severity. Every
        // other channel type becomes a plain stream entry that keeps the severity as sent.
        if (@event.ChannelType == ChannelType.MainBoard)
        {
            // Unlike the stream entries, this record keeps the device's Created time, gets fresh
            // correlation and event ids instead of the event's EventId, and is marked as coming
            // from the controller.
            var deviceLogMessage = new ChannelDeviceLogEntry
            {
                Created = @event.Created,
                Severity = ToLogSeverity(@event.Payload.Severity),
                Source = LogSource.Controller,
                ChannelId = @event.ChannelId,
                CorrelationId = Guid.NewGuid(),
                DeviceId = @event.DeviceId,
                EventId = Guid.NewGuid(),
                LogMessage = @event.Payload.Message,
                StreamId = _experimentCache.GetLogMeasurementIdForChannel(@event.ChannelId)
            };

            return _channelDeviceLogHandler.HandleAsync(deviceLogMessage);
        }

        // This uses the same parse rule as the PGSTAT case, so an absent or unparsable count is
        // stored as 0.
        int.TryParse(@event.Payload.MsgCount, out var msgCount);
        var streamLogEntry = new StreamLogEntry
        {
            StreamId = _experimentCache.GetLogMeasurementIdForChannel(@event.ChannelId),
            Created = DateTimeOffset.Now,
            EventId = @event.EventId,
            Message = @event.Payload.Message,
            MessageCount = msgCount,
            Severity = @event.Payload.Severity,
            Time = @event.Payload.Time
        };

        return _streamLogHandler.HandleAsync(streamLogEntry);
    }
}
