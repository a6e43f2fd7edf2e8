/*
 * Sends a device log entry through a device event dispatcher. The entry is stamped with the
 * current local time, position 0 and a new EventId. The dispatcher's task is returned unawaited,
 * so the caller observes completion and any failure.
 */
using System;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.DeviceChannelLogMessage;
using SollaRix.Server.Contract.Logging;

namespace SollaRix.Server.PatTester.Tools;

public static class DispatcherExtensions
{
    public static Task AddLogAsync(this IDeviceEventDispatcher dispatcher, Guid deviceId, LogSeverity severity, string logMessage)
    {
        return dispatcher.HandleAsync(new DeviceLogMessage
        {
            Created = DateTimeOffset.Now,
            Position = 0,
            Severity = severity,
            Message = logMessage,
            DeviceId = deviceId,
            EventId = Guid.NewGuid(),
        });
    }
}
