/*
 * Converts channel and device log messages into ChannelDeviceLogEntry records and hands each to
 * the injected stream handler. HandleAsync picks one of two CreateAsync overloads by runtime type.
 * Channel entries are streamed under their channel id, while device entries are streamed under the
 * device id with an empty channel id. Device messages are also written to the local logger at a
 * level matching their severity. Every entry gets fresh event and correlation ids and is marked as
 * server-sourced.
 */
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Contexts.DeviceContext.Streams.DeviceLog;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.DeviceChannelLogMessage;
using SollaRix.Server.Contract.Infrastructure.Streams;
using SollaRix.Server.Contract.Logging;

using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Streams.DeviceLog
{
    public class DeviceLogDeviceHandler : IHandleDeviceEvent
    {
        private readonly IHandleStream<ChannelDeviceLogEntry> _logHandler;
        private readonly ILogger<DeviceLogDeviceHandler> _logger;

        public DeviceLogDeviceHandler(IHandleStream<ChannelDeviceLogEntry> logHandler,
            ILogger<DeviceLogDeviceHandler> logger)
        {
            _logHandler = logHandler;
            _logger = logger;
        }

        /// <summary>
        /// Event types this handler accepts; HandleAsync has one branch for each.
        /// </summary>
        public IEnumerable<Type> Types => new List<Type>
        {
            typeof(ChannelLogMessage),
            typeof(DeviceLogMessage)
        };

        public async Task<DispatchResult> HandleAsync(IDeviceEvent @event)
        {
            // Any other event type matches no case and still returns the default result.
            switch (@event)
            {
                case ChannelLogMessage channelLog:
                    await CreateAsync(channelLog).ConfigureAwait(false);
                    break;
                case DeviceLogMessage deviceLog:
                    await CreateAsync(deviceLog).ConfigureAwait(false);
                    break;
            }

            return DispatchResult.Default;
        }

        private Task CreateAsync(ChannelLogMessage channelLog)
        {
            // StreamId is the channel id, so each channel's log forms its own stream; the message
            // text is passed on unchanged.
            var logEvent = new ChannelDeviceLogEntry
            {
                Created = channelLog.Created,
                Severity = channelLog.Severity,
                Source = LogSource.Server,
                ChannelId = channelLog.ChannelId,
                CorrelationId = Guid.NewGuid(),
                DeviceId = channelLog.DeviceId,
                EventId = Guid.NewGuid(),
                LogMessage = channelLog.Message,
                StreamId = channelLog.ChannelId
            };

            return _logHandler.HandleAsync(logEvent);
        }

        private Task CreateAsync(DeviceLogMessage deviceLog)
        {
            // Device entries use Guid.Empty as channel id and stream under the device id. Carriage
            // returns and line feeds each become a space, so "a\r\nb" is stored as "a  b" with two
            // spaces.
            var logEvent = new ChannelDeviceLogEntry
            {
                Created = deviceLog.Created,
                Severity = deviceLog.Severity,
                Source = LogSource.Server,
                ChannelId = Guid.Empty,
                CorrelationId = Guid.NewGuid(),
                DeviceId = deviceLog.DeviceId,
                EventId = Guid.NewGuid(),
                LogMessage = deviceLog.Message.Replace('\r', ' ').Replace('\n', ' '),
                StreamId = deviceLog.DeviceId
            };

            // The local log line uses the original, unflattened message; any severity not among
            // the five listed cases is logged as critical.
            switch (deviceLog.Severity)
            {
                case LogSeverity.Trace:
                    _logger.LogTrace("{DeviceId} -> New LogEntry: {@Log}", deviceLog.DeviceId, deviceLog.Message);
                    break;
                case LogSeverity.Info:
                    _logger.LogInformation("{DeviceId} -> New LogEntry: {@Log}", deviceLog.DeviceId, deviceLog.Message);
                    break;
                case LogSeverity.Warning:
                    _logger.LogWarning("{DeviceId} -> New LogEntry: {@Log}", deviceLog.DeviceId, deviceLog.Message);
                    break;
                case LogSeverity.Error:
                    _logger.LogError("{DeviceId} -> New LogEntry: {@Log}", deviceLog.DeviceId, deviceLog.Message);
                    break;
                case LogSeverity.Debug:
                    _logger.LogDebug("{DeviceId} -> New LogEntry: {@Log}", deviceLog.DeviceId, deviceLog.Message);
                    break;
                default:
                    _logger.LogCritical("{DeviceId} -> New LogEntry: {@Log}", deviceLog.DeviceId, deviceLog.Message);
                    break;
            }

            // Local logging has already happened at this point, so it is written even if storing
            // the entry fails.
            return _logHandler.HandleAsync(logEvent);
        }
    }
}
