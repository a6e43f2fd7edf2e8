/*
 * DeviceSettingsCreated creates each device's StartDevice record with type Unknown and
 * ShouldBeStarted false. DeviceCreated and later change events then fill it in; those handlers
 * fetch it with Single, so they throw if the record is missing or duplicated. Live handlers
 * register, unregister, rename, restart or shut down the controller connection for that device id.
 * AllReadmodelsLiveAsync registers every record marked ShouldBeStarted and then starts the
 * controller and discovered-device collections, and disposal stops the controller collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events;
using MediatR;
using Microsoft.Extensions.Logging;
using Aggregates_Devices_Aggregate = SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using Aggregates_DeviceSettings_Aggregate = SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate;
using DeviceSettingsEvents_Events = SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Events;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.StartDevices;

/// <summary>
/// Keeps one StartDevice read model per device, built from device-settings and device events, and
/// keeps the controller collection's connections in step with it. Handlers that check IsLive
/// update the read model either way and touch the connections only while it is true.
/// </summary>
public class StartDeviceSaga : SagaBase
{
    private readonly IControllerCollection _controllerCollection;
    private readonly IDiscoveredDevicesCollection _discoveredDevices;
    private readonly IReadModelReader<StartDevice> _reader;
    private readonly IServerSettings _serverSettings;
    private readonly IReadModelWriter<StartDevice> _writer;
    /// <summary>
    /// Set on the first dispose so that the controller collection is stopped only once.
    /// </summary>
    private          bool                          _disposedValue;

    public StartDeviceSaga(
        ILogger<StartDeviceSaga> logger,
        IReadModelReader<StartDevice> reader,
        IReadModelWriter<StartDevice> writer,
        ICatchupSubscriptionHandler subscription,
        IAggregatePositionRepository<StartDeviceSaga> position,
        IControllerCollection controllerCollection,
        IDiscoveredDevicesCollection discoveredDevices,
        IServerSettings serverSettings,
        IMediator mediator,
        SagaSettings settings) : base(subscription, logger, mediator, settings)
    {
        _reader              = reader;
        _writer              = writer;
        _controllerCollection = controllerCollection;
        _discoveredDevices   = discoveredDevices;
        _serverSettings      = serverSettings;
        // Subscribes to events from both the device-settings and device aggregates through the
        // injected position repository.
        Register<StartDeviceSaga>(position,
                                  new ProjectionSettings(new List<Type>
                                  {
                                      typeof(Aggregates_DeviceSettings_Aggregate.DeviceSettingsAggregate),
                                      typeof(Aggregates_Devices_Aggregate.DeviceAggregate)
                                  }, typeof(StartDeviceSaga)));

        subscription.RegisterEventHandler<DeviceRenamed>(HandleAsync);
        subscription.RegisterEventHandler<DeviceSettingsEvents_Events.DeviceSettingsCreated>(HandleAsync);
        subscription.RegisterEventHandler<DeviceCreated>(HandleAsync);
        subscription.RegisterEventHandler<DeviceSettingsEvents_Events.DeviceSettingsDeleted>(HandleAsync);
        subscription.RegisterEventHandler<DeviceSettingsEvents_Events.DeviceConnectionSettingChanged>(HandleAsync);
        subscription.RegisterEventHandler<NominalTemperatureChanged>(HandleAsync);
        subscription.RegisterEventHandler<TesterTypeChanged>(HandleAsync);
        subscription.RegisterEventHandler<DeviceSettingsEvents_Events.TransportModeEnabled>(HandleAsync);
        subscription.RegisterEventHandler<DeviceSettingsEvents_Events.DeviceShutDown>(HandleAsync);
    }

    /// <summary>
    /// Neither checks IsLive nor touches the read model. Whenever a connection is registered, it
    /// disconnects the device from the server, waits a fixed 5000 ms and then shuts the controller
    /// down. Without a registered connection the event is ignored.
    /// </summary>
    private async Task HandleAsync(DeviceSettingsEvents_Events.TransportModeEnabled @event)
    {
        Logger.LogInformation("Enabling TransportMode on Device {DeviceId}", @event.AggregateId);
        var handleDeviceEvent = _controllerCollection.GetConnection(@event.AggregateId);
        if(handleDeviceEvent != null)
        {
            await handleDeviceEvent.DisconnectDeviceFromServerAsync().ConfigureAwait(false);
            await Task.Delay(5000).ConfigureAwait(false);
            await handleDeviceEvent.ShutdownAsync(CancellationToken.None).ConfigureAwait(false);
        }
    }

    private async Task HandleAsync(TesterTypeChanged @event)
    {
        // Stores the new type first and then may restart a disconnected connection; Single throws
        // if the record is missing.
        var startDevice = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        startDevice.Type = @event.TesterType;
        await _writer.UpsertAsync(startDevice).ConfigureAwait(false);

        // The event is passed as ICommunicationObject only for its AggregateId, which selects the
        // connection to restart.
        await StartIfNecessaryAsync(@event, startDevice).ConfigureAwait(false);
    }

    /// <summary>
    /// Restarts only when live, only a registered connection whose state is Disconnected, and only if the
    /// record is startable. A connection in any other state is left alone.
    /// </summary>
    private async Task StartIfNecessaryAsync(ICommunicationObject @event, StartDevice startDevice)
    {
        var deviceConnection = _controllerCollection.GetConnection(@event.AggregateId);
        if(deviceConnection != null
           && IsLive
           && startDevice.IsStartable
           && deviceConnection.State.ConnectionState == ControllerConnectionState.Disconnected)
        {
            // connection lost, try to restart
            await ((IStartStopAble)deviceConnection).StartAsync(CancellationToken.None).ConfigureAwait(false);

            var uri = new UriBuilder
                      {
                          Port   = _serverSettings.AptPort,
                          Path   = _serverSettings.AptPath,
                          Scheme = _serverSettings.AptScheme
                      };
            uri.Host = _serverSettings.AptUseLocalServer ? System.Net.Dns.GetHostName() : _serverSettings.AptServer;
        }
    }

    /// <summary>
    /// The controller rename runs before the upsert, so an exception from it leaves the stored name
    /// unchanged. Like TransportModeEnabled, this handler does not check IsLive.
    /// </summary>
    private async Task HandleAsync(DeviceRenamed @event)
    {
        var startDevice = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        startDevice.DeviceName = @event.DeviceName;
        var deviceConnection = _controllerCollection.GetConnection(@event.AggregateId);
        if(deviceConnection != null)
        {
            await deviceConnection.ChangeControllerNameAsync(@event.DeviceName).ConfigureAwait(false);
        }

        await _writer.UpsertAsync(startDevice).ConfigureAwait(false);
    }

    private async Task HandleAsync(NominalTemperatureChanged @event)
    {
        // Acts only when the event says temperature is controlled, and never changes the read
        // model. Connection errors are logged and swallowed here, so they do not propagate to the
        // subscription.
        if(@event.ControlTemperature)
        {
            try
            {
                if(@event.ControlTemperature)
                {
                    var handleDeviceEvent = _controllerCollection.GetConnection(@event.AggregateId);
                    if(handleDeviceEvent != null)
                    {
                        await handleDeviceEvent.ChangeNominalTemperatureAsync(@event.NominalTemperature).ConfigureAwait(false);
                    }
                    else
                    {
                        Logger.LogError("Can't update Temperature. Connection with Id {ConnectionId} not found", @event.AggregateId);
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.LogError(ex, "Can't update Temperature");
            }
        }
    }

    private async Task HandleAsync(DeviceSettingsEvents_Events.DeviceConnectionSettingChanged @event)
    {
        // Swaps the connection by unregistering the old one and registering a fresh one. The new
        // registration uses the new URI, the stored name and type, and true for the flag that
        // AllReadmodelsLiveAsync passes as false. new Uri throws for a malformed setting after the
        // old connection has already been unregistered.
        var startDevice = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        startDevice.ConnectionSettings = @event.DeviceConnectionSetting;
        await _writer.UpsertAsync(startDevice).ConfigureAwait(false);

        if(IsLive)
        {
            await _controllerCollection.UnregisterDeviceAsync(@event.AggregateId).ConfigureAwait(false);
            await _controllerCollection.RegisterDeviceAsync(@event.AggregateId,
                                              new Uri(@event.DeviceConnectionSetting),
                                              startDevice.DeviceName,
                                              ToControllerType(startDevice.Type),
                                              true,
                                              CancellationToken.None).ConfigureAwait(false);
        }
    }

    private async Task HandleAsync(DeviceCreated @event)
    {
        var startDevice = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // ShouldBeStarted is set before the type check. A device of Unknown type is therefore
        // recorded for starting but is registered here only once its type is known, while
        // AllReadmodelsLiveAsync registers every ShouldBeStarted record regardless of type.
        startDevice.ShouldBeStarted = true;
        startDevice.Type = @event.TesterType;
        await _writer.UpsertAsync(startDevice).ConfigureAwait(false);

        if(IsLive)
        {
            if(startDevice.Type != TesterType.Unknown)
            {
                await _controllerCollection.RegisterDeviceAsync(startDevice.ResponseId,
                                                 new Uri(startDevice.ConnectionSettings),
                                                 startDevice.DeviceName,
                                                 ToControllerType(startDevice.Type),
                                                 true,
                                                 CancellationToken.None)
                             .ConfigureAwait(false);
            }
        }
    }

    private Task HandleAsync(DeviceSettingsEvents_Events.DeviceSettingsCreated @event)
    {
        // Creates the record as not started and of Unknown type, carrying the event's version,
        // connection string and name; the upsert replaces any existing record with that id.
        var startDevice = new StartDevice(@event.AggregateId,
                                          @event.VersionNumber,
                                          false,
                                          @event.ConnectionSetting,
                                          @event.DeviceName,
                                          TesterType.Unknown);
        return _writer.UpsertAsync(startDevice);
    }

    private async Task HandleAsync(DeviceSettingsEvents_Events.DeviceShutDown @event)
    {
        var startDevice = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // The flag is cleared in the read model even when not live, so a replayed shutdown keeps
        // the device out of startup registration.
        startDevice.ShouldBeStarted = false;
        await _writer.UpsertAsync(startDevice).ConfigureAwait(false);

        if(IsLive)
        {
            var deviceConnection = _controllerCollection.GetConnection(startDevice.ResponseId);
            // connection is null when DeviceType is not set
            if(deviceConnection is not null && await deviceConnection.ShutdownAsync(CancellationToken.None).ConfigureAwait(false))
            {
                // Unregisters only after ShutdownAsync reports success; on false the connection
                // stays registered.
                await _controllerCollection.UnregisterDeviceAsync(@event.AggregateId).ConfigureAwait(false);
            }
        }
    }

    private async Task HandleAsync(DeviceSettingsEvents_Events.DeviceSettingsDeleted @event)
    {
        // Read before unregistering, so a missing record throws before any connection is touched.
        // The record is deleted whether or not a connection existed.
        var startDevice = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        if(IsLive)
        {
            if(_controllerCollection.ConnectionExists(@event.AggregateId))
            {
                await _controllerCollection.UnregisterDeviceAsync(@event.AggregateId).ConfigureAwait(false);
            }
        }

        await _writer.DeleteAsync(startDevice).ConfigureAwait(false);
    }

    protected override async ValueTask DisposeAsync(bool disposing)
    {
        if(!_disposedValue)
        {
            if(disposing)
            {
                // Stops the controller collection only on an explicit dispose; base disposal runs
                // on every call, including repeated ones.
                await ((IStartStopAble)_controllerCollection).StopAsync(CancellationToken.None).ConfigureAwait(false);
            }

            _disposedValue = true;
        }

        await base.DisposeAsync(disposing).ConfigureAwait(false);
    }

    public override async Task AllReadmodelsLiveAsync()
    {
        try
        {
            Logger.LogInformation("Registering Devices");
            // A lazy query enumerated by the loop. Each record is registered with false for the
            // flag that the live handlers pass as true.
            var registrations = _reader.Get()
                                        .Where(item => item.ShouldBeStarted);

            foreach(var request in registrations)
            {
                await _controllerCollection.RegisterDeviceAsync(request.ResponseId,
                                                 new Uri(request.ConnectionSettings),
                                                 request.DeviceName,
                                                 ToControllerType(request.Type),
                                                 false,
                                                 CancellationToken.None).ConfigureAwait(false);
            }

            Logger.LogInformation("Starting Connection Factory");
            // The collections start only after all registrations. Any exception is logged and
            // swallowed, which also skips base.AllReadmodelsLiveAsync. One bad connection string
            // or type therefore stops every later registration and the start-up of both
            // collections.
            await ((IStartStopAble)_controllerCollection).StartAsync(CancellationToken.None).ConfigureAwait(false);
            await ((IStartStopAble)_discoveredDevices).StartAsync(CancellationToken.None).ConfigureAwait(false);
            await base.AllReadmodelsLiveAsync().ConfigureAwait(false);
        }
        catch(Exception ex)
        {
            Logger.LogError(ex, "Cannot Start Devices");
        }
    }

    /// <summary>
    /// Maps the values one to one by name. Any TesterType value outside the four listed throws
    /// ArgumentOutOfRangeException, which AllReadmodelsLiveAsync catches and logs.
    /// </summary>
    private static ControllerType ToControllerType(TesterType testerType) =>
        testerType switch
        {
            TesterType.Unknown => ControllerType.Unknown,
            TesterType.I16     => ControllerType.I16,
            TesterType.X       => ControllerType.X,
            TesterType.Test    => ControllerType.Test,
            _                  => throw new ArgumentOutOfRangeException(nameof(testerType), testerType, null)
        };
}
