/*
 * Drives one tester connection through a single active state machine. Public calls only fire
 * commands; each state's entry action does its work and then fires the next command, so the steps
 * run one after another. RenneTraConnection, _channelStreams and _streamConnectionState are built
 * while the device stream connects, and CloseStreamsAsync clears them on every path out. Channel
 * streams are opened only in ChannelSyncedAsync, and each channel list event drops the streams of
 * channels the state no longer has. DisposeAsync stops the connection before stopping the machine.
 */
using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using Appccelerate.StateMachine;
using Appccelerate.StateMachine.AsyncMachine.Events;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Connections.Command.DeviceInterface;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.DriverMessages;
using SollaRix.Server.Contract.Connections.Update;
using SollaRix.Server.PatTester.Controller.Http.Connection;
using SollaRix.Server.PatTester.Controller.RenneTra;
using SollaRix.Server.PatTester.Controller.RenneTra.Messages;
using SollaRix.Server.PatTester.Controller.Updates;
using Microsoft.Extensions.Logging;
using RenneTra.Shared.Data;

namespace SollaRix.Server.PatTester.Controller;

/// <summary>
/// A tester reached over its older protocol: HTTP on its status and connection routes, its MQTT
/// broker and RenneTra streams (one for the device, read as its main board, and one per channel,
/// named by the channel id). A state machine walks the connection steps: check availability,
/// reset all channels when ResetOnStart, register this server on the tester, connect the device
/// stream and ask for the channels, process; a failed step or a lost stream connection starts over
/// after a delay. Stream items are resolved into device events: sync messages go through the
/// controller collection to ProcessDeviceEventAsync, the others to the device event dispatcher.
/// A channel's stream is read once the server's channel aggregate is synchronized with it.
/// </summary>
public class RenneTraController : ControllerBase, IController
{
    /// <summary>
    /// Wait between leaving a failed attempt and the next availability check.
    /// </summary>
    private static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(5);
    /// <summary>
    /// Upper bound for StopAsync's wait for the state to reach Disconnected.
    /// </summary>
    private static readonly TimeSpan StopTimeout = TimeSpan.FromSeconds(30);

    /// <summary>
    /// Config of the device stream; ChangeNominalTemperatureAsync also sends to its channel id.
    /// </summary>
    private static readonly RenneTraChannelConfig DeviceStream = new("device", Guid.Empty, false, ChannelType.MainBoard);

    private readonly ControllerConfiguration _config;
    private readonly ILogger<RenneTraController> _logger;
    private readonly IConnectionHttp _http;
    private readonly IFactory<IRenneTraConnection, RenneTraConnectionConfig> _renneTraConnectionFactory;
    private readonly IFactory<IControllerUpdater, SshConnectionParams> _updaterFactory;
    private readonly IDeviceEventDispatcher _dispatcher;
    private readonly IEventResolver _resolver;
    private readonly IChangeControllerChannels _controllerChannels;
    private readonly ControllerState _state;
    private readonly AsyncActiveStateMachine<ControllerConnectionState, ControllerConnectionCommands> _stateMachine;
    /// <summary>
    /// Starts at Disconnected so every subscriber sees a state at once; ConnectionStateChanges
    /// leaves out repeated values.
    /// </summary>
    private readonly BehaviorSubject<ControllerConnectionState> _connectionStates = new(ControllerConnectionState.Disconnected);
    /// <summary>
    /// Maps a channel id to the stream config opened for it, so pause, resume and removal use the
    /// same key the connection registered.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, RenneTraChannelConfig> _channelStreams = new();

    /// <summary>
    /// Identifies this server's connection on the tester and the stream clients' MQTT clients.
    /// </summary>
    private readonly Guid _uniqueConnectionId = Guid.NewGuid();

    /// <summary>
    /// Subscription that fires Disconnected when the device connection drops; CloseStreamsAsync
    /// disposes it.
    /// </summary>
    private IDisposable? _streamConnectionState;
    /// <summary>
    /// Starts as the configured type and is replaced by the type the tester reports in
    /// CheckAvailabilityAsync; it is sent in SyncDevice.
    /// </summary>
    private ControllerType _testerType;
    /// <summary>
    /// Cleared after a successful reset, so later reconnects skip the reset step.
    /// </summary>
    private bool _resetOnStart;

    public RenneTraController(ControllerConfiguration config,
        ILogger<RenneTraController> logger,
        IConnectionHttp http,
        IFactory<IRenneTraConnection, RenneTraConnectionConfig> renneTraConnectionFactory,
        IFactory<IControllerUpdater, SshConnectionParams> updaterFactory,
        IDeviceEventDispatcher dispatcher,
        IEventResolver resolver,
        IChangeControllerChannels controllerChannels)
    {
        _config = config;
        _logger = logger;
        _http = http;
        _renneTraConnectionFactory = renneTraConnectionFactory;
        _updaterFactory = updaterFactory;
        _dispatcher = dispatcher;
        _resolver = resolver;
        _controllerChannels = controllerChannels;
        _resetOnStart = config.ResetOnStart;
        _testerType = config.Type;
        _state = new ControllerState(config.DeviceId, config.ControllerName, config.Type);

        // Built here but not started; StartAsync starts the machine.
        _stateMachine = StateMachineDefinition().Build().CreateActiveStateMachine(config.ControllerName);
        // Declined commands are only logged. An exception in an entry action fires Error, which
        // sends the working states up to ConnectingDeviceChannel to ReConnecting.
        _stateMachine.TransitionDeclined += OnTransitionDeclined;
        _stateMachine.TransitionExceptionThrown += OnTransitionExceptionThrown;
    }

    public bool IsStarted { get; private set; }

    public IDeviceState State => _state;

    public IObservable<ControllerConnectionState> ConnectionStateChanges => _connectionStates.DistinctUntilChanged();

    private StateMachineDefinitionBuilder<ControllerConnectionState, ControllerConnectionCommands> StateMachineDefinition()
    {
        var builder = new StateMachineDefinitionBuilder<ControllerConnectionState, ControllerConnectionCommands>();
        builder.WithInitialState(ControllerConnectionState.Disconnected);
        // Every state is published as soon as it is entered, before its step runs.
        foreach (var state in Enum.GetValues<ControllerConnectionState>())
        {
            // The loop variable is captured anew on each pass, so each state's entry publishes
            // that state.
            builder.In(state).ExecuteOnEntry(() => ChangeConnectionState(state));
        }

        builder.In(ControllerConnectionState.Disconnected)
            .On(ControllerConnectionCommands.Start).Goto(ControllerConnectionState.CheckAvailability);
        // The reset branch is taken only while _resetOnStart is set; after a failed reset the flag
        // stays set, so the next attempt resets again.
        builder.In(ControllerConnectionState.CheckAvailability)
            .ExecuteOnEntry(CheckAvailabilityAsync)
            .On(ControllerConnectionCommands.Next).If(() => _resetOnStart).Goto(ControllerConnectionState.ResettingDevice)
            .Otherwise().Goto(ControllerConnectionState.RegisteringServerOnDevice)
            .On(ControllerConnectionCommands.Retry).Goto(ControllerConnectionState.ReConnecting)
            .On(ControllerConnectionCommands.InvalidVersion).Goto(ControllerConnectionState.InvalidVersion)
            .On(ControllerConnectionCommands.Error).Goto(ControllerConnectionState.ReConnecting)
            .On(ControllerConnectionCommands.Stop).Goto(ControllerConnectionState.Disconnected);
        builder.In(ControllerConnectionState.ResettingDevice)
            .ExecuteOnEntry(ResetDeviceAsync)
            .On(ControllerConnectionCommands.Next).Goto(ControllerConnectionState.RegisteringServerOnDevice)
            .On(ControllerConnectionCommands.Error).Goto(ControllerConnectionState.ReConnecting)
            .On(ControllerConnectionCommands.Stop).Goto(ControllerConnectionState.Disconnected);
        // Stop here goes straight to unregistering, because no stream has been opened yet; from
        // ConnectingDeviceChannel on, Stop closes the streams first.
        builder.In(ControllerConnectionState.RegisteringServerOnDevice)
            .ExecuteOnEntry(RegisterServerAsync)
            .On(ControllerConnectionCommands.Next).Goto(ControllerConnectionState.ConnectingDeviceChannel)
            .On(ControllerConnectionCommands.Error).Goto(ControllerConnectionState.ReConnecting)
            .On(ControllerConnectionCommands.Stop).Goto(ControllerConnectionState.UnregisteringServerOnDevice);
        // Only DataChannelsCreated, fired from ProcessDeviceEventAsync on the first channel list,
        // leads to Processing; Disconnected comes from the device stream subscription.
        builder.In(ControllerConnectionState.ConnectingDeviceChannel)
            .ExecuteOnEntry(ConnectDeviceChannelAsync)
            .On(ControllerConnectionCommands.DataChannelsCreated).Goto(ControllerConnectionState.Processing)
            .On(ControllerConnectionCommands.Error).Goto(ControllerConnectionState.ReConnecting)
            .On(ControllerConnectionCommands.Disconnected).Goto(ControllerConnectionState.ReConnecting)
            .On(ControllerConnectionCommands.Stop).Goto(ControllerConnectionState.DisconnectingChannels);
        // Processing has no entry action; it waits for Disconnected, Update or Stop.
        builder.In(ControllerConnectionState.Processing)
            .On(ControllerConnectionCommands.Disconnected).Goto(ControllerConnectionState.ReConnecting)
            .On(ControllerConnectionCommands.Update).Goto(ControllerConnectionState.Updating)
            .On(ControllerConnectionCommands.Stop).Goto(ControllerConnectionState.DisconnectingChannels);
        // Stop here goes straight to unregistering; the pending retry then does nothing, because
        // RetryLaterAsync fires Retry only while the state is still ReConnecting.
        builder.In(ControllerConnectionState.ReConnecting)
            .ExecuteOnEntry(ReConnectAsync)
            .On(ControllerConnectionCommands.Retry).Goto(ControllerConnectionState.CheckAvailability)
            .On(ControllerConnectionCommands.Stop).Goto(ControllerConnectionState.UnregisteringServerOnDevice);
        builder.In(ControllerConnectionState.DisconnectingChannels)
            .ExecuteOnEntry(DisconnectChannelsAsync)
            .On(ControllerConnectionCommands.Next).Goto(ControllerConnectionState.UnregisteringServerOnDevice);
        builder.In(ControllerConnectionState.UnregisteringServerOnDevice)
            .ExecuteOnEntry(UnregisterServerAsync)
            .On(ControllerConnectionCommands.Next).Goto(ControllerConnectionState.Disconnected);
        // InvalidVersion is a dead end: nothing retries, and only Stop leaves it.
        builder.In(ControllerConnectionState.InvalidVersion)
            .On(ControllerConnectionCommands.Stop).Goto(ControllerConnectionState.Disconnected);
        // The tester restarts after its update, so the connection starts over.
        builder.In(ControllerConnectionState.Updating)
            .ExecuteOnEntry<UpdateStateParameter>(UpdateAsync)
            .On(ControllerConnectionCommands.Next).Goto(ControllerConnectionState.ReConnecting)
            .On(ControllerConnectionCommands.Stop).Goto(ControllerConnectionState.DisconnectingChannels);
        return builder;
    }

    /// <summary>
    /// The state object is updated before the observable fires, so subscribers that read State see
    /// the new value.
    /// </summary>
    private void ChangeConnectionState(ControllerConnectionState state)
    {
        _logger.LogInformation("{DeviceId} -> Connection state {State}", _config.DeviceId, state);
        _state.ChangeConnectionState(state);
        _connectionStates.OnNext(state);
    }

    /// <summary>
    /// The argument reaches entry actions that take one, such as UpdateAsync in the Updating state.
    /// </summary>
    private Task FireAsync(ControllerConnectionCommands command, object? argument = null)
    {
        _logger.LogTrace("{DeviceId} -> Firing {Command}", _config.DeviceId, command);
        return _stateMachine.Fire(command, argument);
    }

    private void OnTransitionDeclined(object? sender, TransitionEventArgs<ControllerConnectionState, ControllerConnectionCommands> args) =>
        _logger.LogWarning("{DeviceId} -> {Command} is not handled in state {State}", _config.DeviceId, args.EventId, args.StateId);

    private void OnTransitionExceptionThrown(object? sender, TransitionExceptionEventArgs<ControllerConnectionState, ControllerConnectionCommands> args)
    {
        _logger.LogError(args.Exception, "{DeviceId} -> Error in state {State} on {Command}", _config.DeviceId, args.StateId, args.EventId);
        // The Error command is fired without being awaited, from inside the event handler.
        _ = FireAsync(ControllerConnectionCommands.Error);
    }

    /// <summary>
    /// A tester that is connected to a server is not available, unless that server is this one
    /// (it is still registered from before a restart of the server).
    /// </summary>
    private async Task CheckAvailabilityAsync()
    {
        // Checks run in this order: an unreachable tester retries later, a too-old version stops
        // for good, a tester held by another server retries, and otherwise the reported type is
        // taken over.
        var status = await _http.CheckAvailabilityAsync(CancellationToken.None).ConfigureAwait(false);
        if (!status.IsReachable)
        {
            await FireAsync(ControllerConnectionCommands.Retry).ConfigureAwait(false);
            return;
        }

        // Checked before availability, so a too-old tester ends in InvalidVersion even when
        // another server holds it.
        if (status.Version < _config.MinimumVersion)
        {
            _logger.LogError("{DeviceId} -> Controller version {Version} is below {MinimumVersion}", _config.DeviceId, status.Version, _config.MinimumVersion);
            await FireAsync(ControllerConnectionCommands.InvalidVersion).ConfigureAwait(false);
            return;
        }

        if (!status.IsAvailable && status.ConnectedServer != _config.RegisterOnControllerAs)
        {
            _logger.LogWarning("{DeviceId} -> Controller is connected to {Server}", _config.DeviceId, status.ConnectedServer);
            await FireAsync(ControllerConnectionCommands.Retry).ConfigureAwait(false);
            return;
        }

        _testerType = status.ControllerType;
        await FireAsync(ControllerConnectionCommands.Next).ConfigureAwait(false);
    }

    private async Task ResetDeviceAsync()
    {
        // A failed reset fires Error and leaves _resetOnStart set.
        if (!await _http.ResetAllAsync(CancellationToken.None).ConfigureAwait(false))
        {
            await FireAsync(ControllerConnectionCommands.Error).ConfigureAwait(false);
            return;
        }

        _resetOnStart = false;
        await FireAsync(ControllerConnectionCommands.Next).ConfigureAwait(false);
    }

    private async Task RegisterServerAsync()
    {
        // Registers with the configured server name, this connection's id and the controller name;
        // a false result fires Error.
        var registered = await _http.ConnectDeviceToServerAsync(CancellationToken.None, _config.RegisterOnControllerAs, _uniqueConnectionId, _state.Name).ConfigureAwait(false);
        await FireAsync(registered ? ControllerConnectionCommands.Next : ControllerConnectionCommands.Error).ConfigureAwait(false);
    }

    /// <summary>
    /// Connects the device stream, reports the tester type and asks the tester for its channels;
    /// their list arrives on the device stream (ProcessDeviceEventAsync).
    /// </summary>
    private async Task ConnectDeviceChannelAsync()
    {
        // The MQTT address uses the tester's host with the configured MQTT port, and
        // HandleStreamItemAsync receives the items of every stream this connection opens.
        var connection = _renneTraConnectionFactory.Create(new RenneTraConnectionConfig(_uniqueConnectionId,
            new UriBuilder("mqtt", _config.ConnectionUri.Host, _config.MqttPort).Uri, _config.UserName, _config.Password,
            HandleStreamItemAsync));
        RenneTraConnection = connection;
        // Ignores the initial false until the first connect, then fires Disconnected once, on the
        // first drop; a connection that never comes up fires nothing here.
        _streamConnectionState = connection.IsConnectedObservable
            .SkipWhile(connected => !connected)
            .Where(connected => !connected)
            .Take(1)
            .Subscribe(_ => FireAsync(ControllerConnectionCommands.Disconnected));
        // The device stream is added after the subscription so that its first connect is observed.
        await connection.AddConnectionAsync(DeviceStream).ConfigureAwait(false);

        // The server learns the tester's type before the channel list is requested.
        await _dispatcher.HandleAsync(new SyncDevice
        {
            DeviceId = _config.DeviceId, EventId = Guid.NewGuid(), Created = DateTimeOffset.Now, Type = _testerType
        }).ConfigureAwait(false);

        // A failed request fires Error; on success nothing is fired, and the state waits for the
        // channel list.
        if (!await _http.RequestChannelStatusAsync(CancellationToken.None).ConfigureAwait(false))
        {
            await FireAsync(ControllerConnectionCommands.Error).ConfigureAwait(false);
        }
    }

    private async Task ReConnectAsync()
    {
        await CloseStreamsAsync().ConfigureAwait(false);
        // The retry is scheduled without being awaited, so the entry action ends and the machine
        // can take Stop during the wait.
        _ = RetryLaterAsync();
    }

    private async Task RetryLaterAsync()
    {
        await Task.Delay(RetryDelay).ConfigureAwait(false);
        // Skips the retry when the state has left ReConnecting in the meantime, for example after
        // Stop.
        if (_state.ConnectionState == ControllerConnectionState.ReConnecting)
        {
            await FireAsync(ControllerConnectionCommands.Retry).ConfigureAwait(false);
        }
    }

    private async Task DisconnectChannelsAsync()
    {
        await CloseStreamsAsync().ConfigureAwait(false);
        await FireAsync(ControllerConnectionCommands.Next).ConfigureAwait(false);
    }

    private async Task UnregisterServerAsync()
    {
        await CloseStreamsAsync().ConfigureAwait(false);
        // Closes the streams again because Stop from RegisteringServerOnDevice or ReConnecting
        // arrives here without DisconnectingChannels; a second close finds the fields already
        // cleared.
        await _http.DisconnectDeviceFromServerAsync(CancellationToken.None).ConfigureAwait(false);
        await FireAsync(ControllerConnectionCommands.Next).ConfigureAwait(false);
    }

    private async Task UpdateAsync(UpdateStateParameter parameter)
    {
        // A new updater is created for each update, reaching the tester's host over SSH with the
        // given root password.
        var updater = _updaterFactory.Create(new SshConnectionParams(_config.DeviceId, _config.ConnectionUri.Host, parameter.RootPassword));
        var successful = await updater.UpdateDeviceAsync(parameter.TargetVersion).ConfigureAwait(false);
        // The outcome is reported as an event whether or not the update succeeded, and Next
        // reconnects either way.
        await _dispatcher.HandleAsync(new ControllerUpdatedDeviceEvent
        {
            DeviceId = _config.DeviceId, EventId = Guid.NewGuid(), Created = DateTimeOffset.Now, Successful = successful
        }).ConfigureAwait(false);
        await FireAsync(ControllerConnectionCommands.Next).ConfigureAwait(false);
    }

    private async Task CloseStreamsAsync()
    {
        // Disposed first so that the deliberate close below does not fire Disconnected.
        _streamConnectionState?.Dispose();
        _streamConnectionState = null;
        // Cleared so that each reconnect creates channel streams anew in ChannelSyncedAsync.
        _channelStreams.Clear();
        var connection = RenneTraConnection;
        // The property is cleared before disposal, so pause, resume and sync calls made meanwhile
        // find no connection.
        RenneTraConnection = null;
        if (connection is not null)
        {
            await connection.DisposeAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Reads one stream item as a device event. Nothing thrown here reaches the stream, which
    /// acknowledges the item afterwards.
    /// </summary>
    private async Task HandleStreamItemAsync(RenneTraChannelConfig channel, StreamItem item, ChannelType channelType)
    {
        try
        {
            // Parsed in three steps: the raw item becomes a string message for this device,
            // channel and type, is resolved through _resolver, and is wrapped as an event message.
            var message = EventMessage.Create(ResolvedMessage.Create(
                StringMessage.Create(item, _config.DeviceId, channel.ChannelId, channelType), _resolver));
            // Invalid items are logged and dropped without reaching the controller channels or the
            // dispatcher.
            if (!message.IsValid)
            {
                _logger.LogWarning("{DeviceId} -> {Stream}: item {Id} of type {Type} is no device event", _config.DeviceId,
                    channel.StreamName, item.StreamItemId, item.ItemType);
                return;
            }

            // A sync message is applied to the controller channels first, and can also go to the
            // dispatcher below.
            if (message.IsSyncMessage())
            {
                await message.SyncWithControllerAsync(_controllerChannels).ConfigureAwait(false);
            }

            if (message.IsHandledByDispatcher())
            {
                var result = await _dispatcher.HandleAsync(message.DeviceEvent!).ConfigureAwait(false);
                // When the dispatcher result asks for a pause, the stream of this item's channel
                // is paused.
                if (result.ShouldPause)
                {
                    await PauseChannelAsync(channel.ChannelId).ConfigureAwait(false);
                }
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "{DeviceId} -> {Stream}: error handling item {Id} of type {Type}", _config.DeviceId,
                channel.StreamName, item.StreamItemId, item.ItemType);
        }
    }

    /// <summary>
    /// The state takes the event in; a channel list is then handed to the server as a channel
    /// synchronization (new channels are added, missing ones become unavailable), and the first
    /// list completes the connection.
    /// </summary>
    public async Task ProcessDeviceEventAsync(IDeviceEvent deviceEvent)
    {
        // Every event updates the state first, so the GetChannel lookups below see the channels of
        // this list.
        await _state.ProcessDeviceEventAsync(deviceEvent).ConfigureAwait(false);
        if (deviceEvent is not ChannelInfoMessage channelInfo)
        {
            return;
        }

        // Removes the streams of channels the state no longer has; ToList copies the matches
        // before TryRemove changes the dictionary.
        foreach (var (channelId, stream) in _channelStreams.Where(item => _state.GetChannel(item.Key) is null).ToList())
        {
            _channelStreams.TryRemove(channelId, out _);
            if (RenneTraConnection is { } connection)
            {
                await connection.RemoveConnectionAsync(stream).ConfigureAwait(false);
            }
        }

        // Each channel's type and capabilities come from the state, which must know every channel
        // in the list at this point; ids, numbers, names, paths and serial numbers come from the
        // message.
        await _dispatcher.HandleAsync(new SyncChannelList
        {
            DeviceId = _config.DeviceId,
            EventId = Guid.NewGuid(),
            Created = DateTimeOffset.Now,
            Channels = channelInfo.Channels.Select(status => new SyncChannel
            {
                DeviceId = _config.DeviceId,
                EventId = Guid.NewGuid(),
                Created = DateTimeOffset.Now,
                ChannelId = status.ConnectionId,
                ChannelType = _state.GetChannel(status.ConnectionId)!.ChannelType,
                ChannelNumber = status.ChannelNumber,
                Name = status.Name,
                Path = status.Path,
                SerialNumber = status.SerialNumber,
                Capabilities = _state.GetChannel(status.ConnectionId)!.Capabilities.ToList()
            }).ToList()
        }).ConfigureAwait(false);

        // Only a list received while connecting fires DataChannelsCreated; later lists only
        // synchronize the channels again.
        if (_state.ConnectionState == ControllerConnectionState.ConnectingDeviceChannel)
        {
            await FireAsync(ControllerConnectionCommands.DataChannelsCreated).ConfigureAwait(false);
        }
    }

    public async Task<bool> ChannelSyncedAsync(Guid channelId)
    {
        // An unknown channel id returns false and opens nothing.
        var channel = _state.GetChannel(channelId);
        if (channel is null)
        {
            return false;
        }

        // The flag is set even without a connection, in which case no stream is opened.
        channel.IsSyncedWithAggregate = true;
        if (RenneTraConnection is { } connection)
        {
            // GetOrAdd reuses the config of a known channel, and AddConnectionAsync ignores a
            // config that is already registered, so repeated syncs keep one stream per channel,
            // named by the channel id's text.
            var stream = _channelStreams.GetOrAdd(channelId, id => new RenneTraChannelConfig(id.ToString(), id, false, channel.ChannelType));
            await connection.AddConnectionAsync(stream).ConfigureAwait(false);
        }

        return true;
    }

    /// <summary>
    /// Without a connection, or without an opened stream for the channel, nothing happens and the
    /// task completes at once.
    /// </summary>
    public Task PauseChannelAsync(Guid channelId) =>
        RenneTraConnection is { } connection && _channelStreams.TryGetValue(channelId, out var stream)
            ? connection.PauseConnectionAsync(stream)
            : Task.CompletedTask;

    public Task ResumeChannelAsync(Guid channelId) =>
        RenneTraConnection is { } connection && _channelStreams.TryGetValue(channelId, out var stream)
            ? connection.ResumeConnectionAsync(stream)
            : Task.CompletedTask;

    /// <summary>
    /// The channel commands below go straight to the tester over HTTP, whatever the connection
    /// state.
    /// </summary>
    public Task<bool> ResetChannelAsync(Guid channelId, CancellationToken token) => _http.ResetAsync(channelId, token);

    /// <summary>
    /// The script text is sent as its UTF-8 bytes.
    /// </summary>
    public Task<bool> StartScriptOnChannelAsync(Guid channelId, string script, CancellationToken token) =>
        _http.StartScriptAsync(new StartScriptCommand { Body = Encoding.UTF8.GetBytes(script) }, channelId, token);

    public Task<bool> UpdateCustomScriptOnChannelAsync(Guid channelId, string customScript, CancellationToken token) =>
        _http.UpdateCustomScriptAsync(new UpdateCustomScriptCommand { Body = Encoding.UTF8.GetBytes(customScript) }, channelId, token);

    /// <summary>
    /// The temperature is the device's, so it goes to its main board (the device stream's channel).
    /// </summary>
    public Task<bool> ChangeNominalTemperatureAsync(decimal temperature) =>
        _http.ChangeTemperatureAsync(new ChangeTemperatureCommand { Temperature = temperature }, DeviceStream.ChannelId, CancellationToken.None);

    public Task<bool> ChangeControllerNameAsync(string deviceAlias)
    {
        // The name is changed locally before the tester is asked, and stays changed even if the
        // request returns false.
        _state.ChangeName(deviceAlias);
        return _http.ChangeAliasAsync(new ChangeDeviceAliasCommand { DeviceAlias = deviceAlias }, CancellationToken.None);
    }

    public Task<bool> ShutdownAsync(CancellationToken token) => _http.ShutdownAsync(token);

    public Task<bool> RestartAsync(CancellationToken token) => _http.RestartAsync(token);

    /// <summary>
    /// The tester reports its cells itself (cell info and insertion state on the channel streams,
    /// from which the server's cell events come); its protocol has no route to set them, so there
    /// is nothing to send.
    /// </summary>
    public Task<bool> InsertCellAsync(Guid channelId) => Task.FromResult(true);

    /// <inheritdoc cref="InsertCellAsync"/>
    public Task<bool> ChangeCellTagAsync(Guid channelId, string cellTag) => Task.FromResult(true);

    /// <inheritdoc cref="InsertCellAsync"/>
    public Task<bool> RemoveCellAsync(Guid channelId) => Task.FromResult(true);

    /// <summary>
    /// Unregisters over HTTP directly, without moving the state machine.
    /// </summary>
    public Task<bool> DisconnectDeviceFromServerAsync() => _http.DisconnectDeviceFromServerAsync(CancellationToken.None);

    /// <summary>
    /// Runs in the connection's Updating state, which only a processing connection enters.
    /// </summary>
    public Task UpdateControllerAsync(Version targetVersion, string rootPassword, CancellationToken token) =>
        FireAsync(ControllerConnectionCommands.Update, new UpdateStateParameter(targetVersion, rootPassword));

    /// <summary>
    /// Creates an updater only to check the root password over SSH.
    /// </summary>
    public Task<bool> PerformUpdateControllerPasswordValidAsync(string rootPassword) =>
        _updaterFactory.Create(new SshConnectionParams(_config.DeviceId, _config.ConnectionUri.Host, rootPassword)).IsPasswordValidAsync();

    public async Task StartAsync(CancellationToken token)
    {
        // The machine is started once; later StartAsync calls only fire Start, which is declined
        // unless the state is Disconnected.
        if (!_stateMachine.IsRunning)
        {
            await _stateMachine.Start().ConfigureAwait(false);
        }

        IsStarted = true;
        await FireAsync(ControllerConnectionCommands.Start).ConfigureAwait(false);
    }

    /// <summary>
    /// Closes the streams and unregisters this server on the tester; waits (at most half a minute)
    /// until the connection is down.
    /// </summary>
    public async Task StopAsync(CancellationToken token)
    {
        // IsStarted is cleared first; if the machine never started, the method returns at once.
        IsStarted = false;
        if (!_stateMachine.IsRunning)
        {
            return;
        }

        // The path Stop takes depends on the state; from Processing it closes the streams and
        // unregisters, then ends in Disconnected.
        await FireAsync(ControllerConnectionCommands.Stop).ConfigureAwait(false);
        var until = DateTime.UtcNow + StopTimeout;
        // Polls every 100 ms; after the timeout it returns even if the state is not Disconnected,
        // and cancelling the token throws from Task.Delay.
        while (_state.ConnectionState != ControllerConnectionState.Disconnected && DateTime.UtcNow < until)
        {
            await Task.Delay(100, token).ConfigureAwait(false);
        }
    }

    public async ValueTask DisposeAsync()
    {
        await StopAsync(CancellationToken.None).ConfigureAwait(false);
        // The machine is stopped only after the stop sequence has had its chance to finish.
        await _stateMachine.Stop().ConfigureAwait(false);
        _stateMachine.TransitionDeclined -= OnTransitionDeclined;
        _stateMachine.TransitionExceptionThrown -= OnTransitionExceptionThrown;
        // Completing the subject ends every ConnectionStateChanges subscription before the state
        // is disposed.
        _connectionStates.OnCompleted();
        _state.Dispose();
    }
}
