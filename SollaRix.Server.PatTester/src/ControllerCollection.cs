/*
 * Keeps a registry of device controllers keyed by device id and starts, stops and tracks their
 * connection state. Device events arrive through HandleAsync, are queued on a bounded channel and
 * are passed one at a time by a long-running loop to the matching controller. A semaphore
 * serializes connection checks, registration, start and stop, and each of these waits at most ten
 * seconds for it. Every registration, unregistration and controller connection change recomputes
 * the combined device state, stores it and sends it out as a notification.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Connections.Exceptions;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.Statistics.Collector;
using SollaRix.Server.Contract.Connections.State;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.Device;
using SollaRix.Server.PatTester.Controller;
using SollaRix.Server.PatTester.Controller.Http.Status;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.PatTester;

public class ControllerCollection : IControllerCollection, IChangeControllerChannels
{
	/// <summary>
	/// Used both as the semaphore wait in milliseconds and as the channel capacity, so each is
	/// 10000.
	/// </summary>
	private const int DeviceAvailableTimeout = 10000;
	private readonly IDictionary<Guid, IController> _controllers = new Dictionary<Guid, IController>();
	private readonly IFactory<IController, ControllerConfiguration> _controllerFactory;
	private readonly MinimumRequiredControllerVersionSetting _setting;
	private readonly ControllerMqttSettings _mqttSettings;
	private readonly INotification _notification;
	private readonly ILogger _logger;
	private readonly IStatisticsCollector _statisticsCollector;
	private readonly IStatusHttp _statusHttp;
	/// <summary>
	/// Allows one holder at a time, so only one of CheckConnectionAsync, RegisterDeviceAsync,
	/// StartAsync and StopAsync runs at once.
	/// </summary>
	private readonly SemaphoreSlim _isCollectionAvailable = new(1, 1);
	private readonly Uri _registerOnControllerAs;

	/// <summary>
	/// Created by StartAsync and null until then, so HandleAsync drops events that arrive before
	/// the first start.
	/// </summary>
	private Channel<IDeviceEvent> _channel;
	private readonly CompositeDisposable _disposable = new();
	private Task _runningProcess;

	/// <summary>
	/// Starts as not all connected with no disconnected entries, so DevicesState is never null
	/// before the first update.
	/// </summary>
	private SystemDevicesState _lastSystemDevicesState = new()
	{
		DisconnectedDevices = new List<SystemDeviceDisconnected>(), AllDevicesConnected = false
	};

	public ControllerCollection(INotification notification,
		ILogger<ControllerCollection> logger,
		IStatisticsCollector statisticsCollector,
		IStatusHttp statusHttp,
		IFactory<IController, ControllerConfiguration> controllerFactory, MinimumRequiredControllerVersionSetting setting,
		ControllerMqttSettings mqttSettings)
	{
		_notification = notification;
		_logger = logger;
		_statisticsCollector = statisticsCollector;
		_statusHttp = statusHttp;
		_controllerFactory = controllerFactory;
		_setting = setting;
		_mqttSettings = mqttSettings;
		// Resolves to http on the local host name at port 4711, and every controller configuration
		// is given this same address.
		_registerOnControllerAs = new UriBuilder
		{
			Host = Dns.GetHostName(),
			Scheme = "http",
			Port = 4711
		}.Uri;
	}

	public bool IsStarted { get; private set; }

	public async Task<bool> CheckConnectionAsync(Uri connectionUri, CancellationToken token)
	{
		// WaitAsync returns false after 10000 ms without the semaphore, which is turned into a
		// TimeoutException.
		if (!await _isCollectionAvailable.WaitAsync(DeviceAvailableTimeout, token).ConfigureAwait(false))
		{
			throw new TimeoutException();
		}

		try
		{
			// Keeps the host and path of connectionUri but forces scheme http and port 4712, the
			// same status port given to the controller configuration at registration.
			var builder = new UriBuilder(connectionUri) { Scheme = "http", Port = 4712 };

			var status = await _statusHttp.GetDeviceStatusAsync(builder.Uri, token).ConfigureAwait(false);
			return status.IsAvailable;
		}
		finally
		{
			_isCollectionAvailable.Release();
		}
	}

	public async Task<IDeviceConnection> RegisterDeviceAsync(Guid deviceId, Uri connectionUri, string controllerName,
		ControllerType type, bool resetOnStart, CancellationToken token)
	{
		if (!await _isCollectionAvailable.WaitAsync(DeviceAvailableTimeout, token).ConfigureAwait(false))
		{
			throw new TimeoutException();
		}

		try
		{
			// A duplicate id returns the existing controller, and its type, name and resetOnStart
			// are not compared with the new arguments.
			if (_controllers.ContainsKey(deviceId))
			{
				_logger.LogWarning("{DeviceId} -> Connection to Device already exists", deviceId);
				return _controllers[deviceId];
			}

			_logger.LogTrace("Creating Device. DeviceId: {DeviceId}, ConnectionUri: {ConnectionUri}", deviceId,
				connectionUri);

			if (type is ControllerType.Unknown)
			{
				throw new DeviceNotAvailableException("Unknown Controllertypes are not supported.", connectionUri);
			}

			// Built from the fixed ports 1883 and 4712, the local callback address, the MQTT
			// credentials and the minimum controller version.
			var device = _controllerFactory.Create(new ControllerConfiguration(connectionUri, deviceId, type,
				1883, 4712, _registerOnControllerAs, controllerName, _mqttSettings.UserName,
				_mqttSettings.Password, _setting.Version, resetOnStart));

			_controllers.Add(deviceId, device);

			// Publishes the state at once, so the new controller is counted before it raises any
			// connection change.
			await UpdateSystemDeviceStateAsync(CalculateSystemDevicesState()).ConfigureAwait(false);

			// Each connection change of this controller recomputes the state over all controllers,
			// and DistinctUntilChanged drops a result equal to the one before it. The subscription
			// belongs to _disposable and ends on Dispose.
			device.State.ConnectionStateChanges.SelectTry(_ => CalculateSystemDevicesState()).DistinctUntilChanged()
				.SelectResultAsync(UpdateSystemDeviceStateAsync, "update system device state").SubscribeResult(_logger)
				.DisposeWith(_disposable);

			// When the collection is not started yet, the controller is started later by the loop
			// in StartAsync.
			if (IsStarted)
			{
				await device.StartAsync(token).ConfigureAwait(false);
			}

			return device;
		}
		finally
		{
			_isCollectionAvailable.Release();
		}
	}

	private async Task UpdateSystemDeviceStateAsync(SystemDevicesState state)
	{
		_logger.LogTrace("Sending DeviceState. DeviceState:{@DeviceState}", state);
		// Swaps the reference atomically, so DevicesState readers see either the old state or the
		// new one.
		Interlocked.Exchange(ref _lastSystemDevicesState, state);
		await _notification.NotifyAsync(new SystemDevicesStateMessage
		{
			AllDevicesConnected = state.AllDevicesConnected,
			DisconnectedDevices = state.DisconnectedDevices
		}).ConfigureAwait(false);
	}

	/// <summary>
	/// With no controllers, Any() is false, so AllDevicesConnected is false. With three controllers
	/// where only the one named B is down, the result is false with one entry for B.
	/// </summary>
	private SystemDevicesState CalculateSystemDevicesState() => new()
	{
		AllDevicesConnected = _controllers.Values.Any() && _controllers.Values.All(x => x.State.IsConnected),
		DisconnectedDevices = _controllers.Values.Where(x => !x.State.IsConnected).Select(x =>
			new SystemDeviceDisconnected { DeviceName = x.State.Name }).ToList()
	};

	public IDeviceConnection GetConnection(Guid deviceId) => !_controllers.ContainsKey(deviceId)
		? null
		: _controllers[deviceId];


	public bool ConnectionExists(Guid deviceId) => _controllers.ContainsKey(deviceId);

	public bool InstanceIdExists(Guid instanceId) =>
		_controllers.Any(item => item.Value.State.InstanceId == instanceId);

	/// <summary>
	/// Throws ArgumentException for an unknown id. Otherwise it stops the controller before
	/// removing it and then publishes the new state.
	/// </summary>
	public async Task UnregisterDeviceAsync(Guid deviceId)
	{
		var tokenSource = new CancellationTokenSource();
		if (!_controllers.ContainsKey(deviceId))
			throw new ArgumentException("DeviceId not found", nameof(deviceId));

		await _controllers[deviceId].StopAsync(tokenSource.Token).ConfigureAwait(false);
		_controllers.Remove(deviceId);
		await UpdateSystemDeviceStateAsync(CalculateSystemDevicesState()).ConfigureAwait(false);
	}

	public SystemDevicesState DevicesState => _lastSystemDevicesState;

	public IReadOnlyList<IDeviceState> ControllerStates =>
		_controllers.Values.Select(item => item.State).ToList();

	public async Task StartAsync(CancellationToken token)
	{
		if (!await _isCollectionAvailable.WaitAsync(DeviceAvailableTimeout, token).ConfigureAwait(false))
		{
			throw new TimeoutException();
		}

		try
		{
			// A second call while started does nothing and keeps the existing channel and loop.
			if (IsStarted) return;

			// Many writers and a single reader, the loop. When the 10000 slots are full, writers
			// wait instead of dropping events.
			_channel = Channel.CreateBounded<IDeviceEvent>(new BoundedChannelOptions(DeviceAvailableTimeout)
			{
				SingleReader = true,
				SingleWriter = false,
				FullMode = BoundedChannelFullMode.Wait
			});

			// StartNew with an async delegate gives a Task<Task>. Awaiting it yields the inner
			// task of the loop, and StopAsync awaits that task.
			var factory = Task.Factory.StartNew(ProcessMessagesAsync, TaskCreationOptions.LongRunning)
				.ConfigureAwait(false);

			_runningProcess = await factory;

			await _statisticsCollector.StartAsync(token).ConfigureAwait(false);

			foreach (var controller in _controllers.Values)
			{
				await controller.StartAsync(token).ConfigureAwait(false);
			}

			// Set only after the statistics collector and every controller have started.
			IsStarted = true;
		}
		finally
		{
			_isCollectionAvailable.Release();
		}
	}

	public async Task StopAsync(CancellationToken token)
	{
		if (!await _isCollectionAvailable.WaitAsync(DeviceAvailableTimeout, token).ConfigureAwait(false))
		{
			throw new TimeoutException();
		}

		try
		{
			if (!IsStarted) return;
			foreach (var controller in _controllers.Values)
			{
				await controller.StopAsync(token).ConfigureAwait(false);
			}

			await _statisticsCollector.StopAsync(token).ConfigureAwait(false);

			// Completing the writer lets the loop finish reading what is queued and then leave its
			// while loop, so the await below ends.
			_channel?.Writer.Complete();
			if (_runningProcess != null) await _runningProcess.ConfigureAwait(false);

			IsStarted = false;
		}
		finally
		{
			_isCollectionAvailable.Release();
		}
	}

	public void Dispose()
	{
		var tokenSource = new CancellationTokenSource();
		// Subscriptions are ended before the blocking stop, so the controllers stopping do not
		// trigger more state notifications.
		_disposable.Dispose();
		StopAsync(tokenSource.Token).GetAwaiter().GetResult();
	}

	public async ValueTask HandleAsync(IDeviceEvent message)
	{
		if (_channel is null)
		{
			_logger.LogError("Can not Handle Device Event. Channel is null");
			return;
		}

		// WaitToWriteAsync returns false once the writer is completed, so events sent after
		// StopAsync are dropped without a log entry.
		while (await _channel.Writer.WaitToWriteAsync().ConfigureAwait(false))
		{
			_logger.LogTrace("{DeviceId} -> Adding Message {Id} of type {Type} to Queue", message.DeviceId,
				message.EventId, message.GetType().GetFriendlyName());
			// TryWrite can fail if another writer took the freed slot, and then the loop waits for
			// space again.
			if (_channel.Writer.TryWrite(message)) return;
			_logger.LogWarning(
				"{DeviceId} -> Could not add Message {Id} of type {Type} to Queue. Retrying", message.DeviceId,
				message.EventId, message.GetType().GetFriendlyName());
		}
	}


	/// <summary>
	/// Runs until the channel is completed and drained, handling events in arrival order, one at a
	/// time.
	/// </summary>
	private async Task ProcessMessagesAsync()
	{
		if (_channel is null)
		{
			_logger.LogError("Can not Handle Device Event. Channel is null");
			return;
		}

		while (await _channel.Reader.WaitToReadAsync().ConfigureAwait(false))
		{
			var message = await _channel.Reader.ReadAsync().ConfigureAwait(false);

			// An event for an id that is not registered, for example one already unregistered, is
			// logged and skipped.
			if (_controllers.TryGetValue(message.DeviceId, out var controller))
			{
				_logger.LogTrace("{DeviceId}-> Processing Message. Message: {@Message}", message.DeviceId,
					message);
				// A failing controller is logged and the loop goes on, so one bad event does not
				// stop processing for the other devices.
				try
				{
					await controller.ProcessDeviceEventAsync(message).ConfigureAwait(false);
				}
				catch (Exception exception)
				{
					_logger.LogError(exception, "{DeviceId}-> Error processing Message. Message: {@Message}",
						message.DeviceId, message);
				}
			}
			else
			{
				_logger.LogError("Can not find DeviceId in registered Controllers. Message:{@Message}", message);
			}
		}

		_logger.LogInformation("Stopping ProcessMessage");
	}
}
