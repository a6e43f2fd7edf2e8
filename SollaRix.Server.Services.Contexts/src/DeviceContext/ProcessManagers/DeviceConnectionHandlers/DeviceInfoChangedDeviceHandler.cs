/*
 * Maps a DeviceInfoChanged event from a device controller onto a ChangeDeviceInfo command for the
 * device aggregate and awaits that command's handler. The event's device id becomes the aggregate
 * id, and the daemon version, hostname and IP address are copied across. The call returns
 * DispatchResult.Default once the handler completes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands;


namespace SollaRix.Server.Services.Contexts.DeviceContext.ProcessManagers.DeviceConnectionHandlers;

/// <summary>
///     Handles a DeviceInfo Changed which contains various information about some MIDEVIO parts.
///     Translates the event into a change command which the aggregate than verifies and sends to the repository to persist.
/// </summary>
public class DeviceInfoChangedDeviceHandler : IHandleDeviceEvent {
    /// <summary>
    /// Despite its name, this field handles the whole ChangeDeviceInfo command, not only the OS
    /// version.
    /// </summary>
    private readonly IHandleCommand<ChangeDeviceInfo> _changeOsVersionHandler;

    public DeviceInfoChangedDeviceHandler(IHandleCommand<ChangeDeviceInfo> changeOsVersionHandler) {
        _changeOsVersionHandler = changeOsVersionHandler;
    }


    public IEnumerable<Type> Types => new List<Type> {typeof(DeviceInfoChanged)};

    public async Task<DispatchResult> HandleAsync(IDeviceEvent @event) {
        // Direct cast: an event of any other type throws InvalidCastException here instead of
        // being ignored.
        var data = (DeviceInfoChanged) @event;

        var command = @event.ToCommand<ChangeDeviceInfo>(this);
        command.AggregateId             = @event.DeviceId;
        command.CorrelationId           = Guid.Empty;
        // The four components are copied one by one into a new Version; that constructor throws
        // ArgumentOutOfRangeException if any of them is negative.
        command.ControllerCurrentVersion =
            new Version(data.MidevioDaemonVersion.Major,
                        data.MidevioDaemonVersion.Minor,
                        data.MidevioDaemonVersion.Build,
                        data.MidevioDaemonVersion.Revision);
        // OsVersion is a fixed string here, not read from the event.
        command.OsVersion        = "1.0.0";
        command.Hostname         = data.Hostname;
        command.IpAddress        = data.IpAddress;
        command.IgnoreConcurrency = true;
        await _changeOsVersionHandler.HandleAsync(command)
                                     .ConfigureAwait(false);

        return DispatchResult.Default;
    }
}
