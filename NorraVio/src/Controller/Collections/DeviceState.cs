/*
 * Keeps an in-memory picture of a tester: its USB devices, their channels, the server connection
 * and a rolling history of CPU, RAM and disk figures. Every change arrives as an IDto message on
 * one bounded channel. Callers write to it through WriteAsync or Writer, and a forwarding loop
 * copies messages in from the connection collection. A single long-running reader takes the
 * messages one at a time and dispatches each by its runtime type to a HandleAsync overload, so
 * handlers never run concurrently with each other. Most handlers finish by publishing the message
 * on HandledDto, so observers know the change has been applied.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Channels;
using NorraVio.Controller.Collections.Dto;
using NorraVio.Controller.Collections.Dto.Channels;
using NorraVio.Controller.Collections.Dto.ControllerDevice;
using NorraVio.Controller.Collections.Dto.UsbDevice;
using NorraVio.Device.Connections.Usb;
using NorraVio.Infrastructure;
using NorraVio.Infrastructure.IO;
using NorraVio.Infrastructure.Messages;
using NorraVio.Tools;
using Channel = NorraVio.Controller.Collections.Dto.Channels.Channel;
using ChannelAddedDto = NorraVio.Controller.Collections.Dto.Channels.ChannelAddedDto;

namespace NorraVio.Controller.Collections;

public class DeviceState : IDeviceState, IDisposable
{
    private readonly IDiscovery _discovery;
    private readonly IConnectionCollection _connectionCollection;
    private readonly ILogger<DeviceState> _logger;
    private decimal _cpuTemperature;
    private decimal _cpuUtilisation;
    private decimal _hddUtilisation;
    private decimal _ramUtilisation;
    /// <summary>
    /// Capacity 1000 with FullMode Wait means writers are suspended when the queue is full, and no
    /// message is dropped. SingleReader matches ProcessQueueAsync being the only consumer.
    /// SingleWriter is false because the forwarding loop and outside callers write at the same
    /// time.
    /// </summary>
    private readonly Channel<IDto> _messageChannel = System.Threading.Channels.Channel.CreateBounded<IDto>(
        new BoundedChannelOptions(1000)
        {
            FullMode = BoundedChannelFullMode.Wait,
            SingleReader = true,
            SingleWriter = false
        });

    /// <summary>
    /// Keyed by connection id. Each channel is also held in its owning UsbDevice's Channels list,
    /// so add and remove handlers update both places.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, Channel> _channels = new();
    private readonly System.Reactive.Disposables.CompositeDisposable _disposables = new();
    /// <summary>
    /// Keyed by device path; channels find their owning device through this same path.
    /// </summary>
    private readonly ConcurrentDictionary<string, UsbDevice> _usbDevices = new();
    /// <summary>
    /// Receives each message after its handler has applied it; exposed as HandledDto.
    /// </summary>
    private readonly Subject<IDto> _handledSubject = new();
    public ControllerDevice Device { get; } = new();

    public DeviceState(ILogger<DeviceState> logger, INameAddress nameAddress, IDiscovery discovery,
        IVersionNumberRepository versionNumberRepository, IConnectionCollection connectionCollection)
    {
        _logger = logger;
        _discovery = discovery;
        _connectionCollection = connectionCollection;
        Device.NetworkName = nameAddress.Name;
        Device.IpAddress = nameAddress.BestFittingIpAddress.ToString();
        Device.AliasName = nameAddress.Name;
        Device.TesterType = "unknown";
        // Once a second, takes a snapshot of the four values last stored by the
        // UtilisationChangedDto handler and appends them to the Device history lists. The timer
        // thread reads those fields while the queue reader writes them. The subscription is kept
        // in _disposables so Dispose stops the timer.
        _disposables.Add(Observable.Interval(TimeSpan.FromSeconds(1)).Select(_ => new UtilisationChangedDto
        {
            CpuTemperature = _cpuTemperature,
            CpuUtilisation = _cpuUtilisation,
            HddUtilisation = _hddUtilisation,
            RamUtilisation = _ramUtilisation
        }).Do(item =>
        {
            UpdateList(item.CpuTemperature, Device.CpuTemperature);
            UpdateList(item.CpuUtilisation, Device.CpuUtilisation);
            UpdateList(item.RamUtilisation, Device.RamUtilisation);
            UpdateList(item.HddUtilisation, Device.HddUtilisation);
        }).Subscribe());
        // Starts as unavailable with placeholder alias and tester type. Channel and server
        // messages later overwrite these properties in place on this same instance.
        DeviceStatus = new DeviceStatusDto
        {
            TesterType = "unknown",
            StartId = _discovery.StartId,
            DeviceId = _discovery.DeviceId,
            IsConnectedToServer = _discovery.IsConnectedToServer,
            ConnectedServer = _discovery.ConnectedServer,
            Version = versionNumberRepository.GetVersionNumber(),
            DeviceAlias = "Waiting for Server",
            IsAvailable = false
        };
        // Both loops are started but never awaited and run for the object's lifetime. Each loop
        // catches and logs exceptions per message, so one failing message does not stop
        // processing.
        Task.Factory.StartNew(ProcessQueueAsync, TaskCreationOptions.LongRunning);
        Task.Factory.StartNew(ProcessChannelConnectionAsync, TaskCreationOptions.LongRunning);
    }

    /// <summary>
    /// Returns a copied snapshot, so devices added or removed later do not show up in a list
    /// already handed out.
    /// </summary>
    public IReadOnlyList<UsbDevice> UsbDevices =>
        new ReadOnlyCollection<UsbDevice>(_usbDevices.Values.ToList());

    public IList<Rssdp.SsdpRootDevice> SsdpDevices => _discovery.RootDevices;

    public ValueTask<bool> WaitToWriteAsync(CancellationToken cancellationToken = default)
    {
        return _messageChannel.Writer.WaitToWriteAsync(cancellationToken);
    }

    public ValueTask WriteAsync(IDto item, CancellationToken cancellationToken = default)
    {
        return _messageChannel.Writer.WriteAsync(item, cancellationToken);
    }

    public ChannelWriter<IDto> Writer => _messageChannel.Writer;

    public DeviceStatusDto DeviceStatus { get; }

    /// <summary>
    /// Builds new status objects on every read. TesterType comes from the device-wide status,
    /// because tester type is tracked once for the whole device and not per channel.
    /// </summary>
    public IReadOnlyList<ChannelStatusDto> ChannelsStatus =>
        new ReadOnlyCollection<ChannelStatusDto>(_channels.Values.Select(item => new ChannelStatusDto
        {
            Name = item.Name,
            Path = item.Path,
            State = item.States.ToString(),
            BoardId = item.BoardId,
            BoardVersion = item.BoardVersion,
            CellTag = item.CellTag,
            ChannelType = item.ChannelType,
            ConnectionId = item.ConnectionId,
            FirmwareDate = item.FirmwareDate,
            FirmwareVersion = item.FirmwareVersion,
            SerialNumber = item.SerialNumber,
            IsCellInserted = item.IsCellInserted,
            TesterType = DeviceStatus.TesterType,
            HardwareInitialized = item.HardwareInitialized
        }).ToList());

    public IObservable<IDto> HandledDto => _handledSubject;

    /// <summary>
    /// Only clears the flag. The next ConnectionStateChangedDto sets it back to true if any channel
    /// is still registered.
    /// </summary>
    public Task ForceUnavailableAsync()
    {
        DeviceStatus.IsAvailable = false;
        return Task.CompletedTask;
    }

    /// <summary>
    /// An unknown id is logged and gives an empty list. Each saved header/payload pair gets a new
    /// EventId and the current time, so two calls for the same channel return messages with
    /// different ids.
    /// </summary>
    public IList<HeaderPayloadMessage> GetHeaderPayloadStateForChannel(Guid connectionId)
    {
        if (!_channels.TryGetValue(connectionId, out var channel))
        {
            _logger.LogError("Could not find Channel. ChannelId: {ChannelId}",
                connectionId);
            return new List<HeaderPayloadMessage>();
        }

        return channel.SavedHeaderPayloadStates.Select(item =>
                new HeaderPayloadMessage
                {
                    Created = DateTimeOffset.Now,
                    EventId = Guid.NewGuid(),
                    Header = item.Key,
                    Payload = item.Value
                })
            .ToList();
    }

    /// <summary>
    /// Disposes every channel first, then the utilisation timer, the discovery service and the
    /// handled-message subject.
    /// </summary>
    public void Dispose()
    {
        foreach (var channel in _channels.Values)
        {
            channel.Dispose();
        }

        _disposables.Dispose();
        _discovery.Dispose();
        _handledSubject.Dispose();
    }

    /// <summary>
    /// On a duplicate path the existing device is kept and the new instance is discarded. The
    /// message is still published as handled.
    /// </summary>
    private Task HandleAsync(UsbDeviceAddedDto @event)
    {
        var newDevice = new UsbDevice(@event.Path)
        {
            Model = @event.Model,
            Name = @event.Name
        };

        if (_usbDevices.TryAdd(@event.Path, newDevice))
        {
            _logger.LogDebug("Added Device. DevicePath : {DevicePath}", @event.Path);
        }
        else
        {
            _logger.LogInformation("Could not Add UsbDevice to Collection. Device already exists. Device: {@Device}",
                newDevice);
        }

        return CompletedTaskAsync(@event);
    }

    /// <summary>
    /// Removing a device also removes, and disposes, every channel with the same path from both the
    /// map and the device's list.
    /// </summary>
    private Task HandleAsync(UsbDeviceRemovedDto @event)
    {
        if (_usbDevices.TryRemove(@event.Path, out var device))
        {
            // A list is taken first so the dictionary is not changed while it is being filtered.
            var channels = _channels.Values.Where(item => item.Path == device.Path).ToList();

            foreach (var channel in channels)
            {
                _channels.Remove(channel.ConnectionId, out _);
                device.Channels.Remove(channel);
                channel.Dispose();
            }

            SyncChannelOverview(device);

            _logger.LogDebug("Removed Device. DevicePath : {DevicePath}", @event.Path);
        }
        else
        {
            _logger.LogError("Could not remove UsbDevice from Collection. Path: {Path}", @event.Path);
        }

        // Checked even when the removal failed, so the device becomes unavailable whenever no USB
        // device remains.
        if (_usbDevices.IsEmpty)
        {
            DeviceStatus.IsAvailable = false;
        }

        return CompletedTaskAsync(@event);
    }

    /// <summary>
    /// The channel is only created if its device path is already known. For example, Description
    /// "Board" and SerialNumberShort "A1" give the name "Board-A1". The message is published
    /// whether or not the device was found.
    /// </summary>
    private async Task HandleAsync(ChannelAddedDto @event)
    {
        if (_usbDevices.TryGetValue(@event.Path, out var device))
        {
            var channel = new Channel(@event.ConnectionId)
            {
                Name = $"{@event.Description}-{@event.SerialNumberShort}",
                SerialNumber = @event.SerialNumber, Path = device.Path
            };

            await AddChannelAsync(@event, channel, device).ConfigureAwait(false);
            SyncChannelOverview(device);
        }
        else
        {
            _logger.LogError("Could not Update UsbDevice With Channel");
        }

        _handledSubject.OnNext(@event);
    }

    /// <summary>
    /// Has three outcomes. If the id is already mapped, only the device's list is topped up, and
    /// the mapped channel stays as it was. If the id is new, the channel is registered, the event's
    /// tester type becomes the device-wide type, and discovery is started. If TryAdd fails, another
    /// writer added the id between the two checks.
    /// </summary>
    private async Task AddChannelAsync(ChannelAddedDto @event, Channel channel, UsbDevice usbDevice)
    {
        if (_channels.ContainsKey(channel.ConnectionId))
        {
            if (usbDevice.Channels.All(item => item.ConnectionId != channel.ConnectionId))
            {
                usbDevice.Channels.Add(channel);
            }
        }
        else if (_channels.TryAdd(channel.ConnectionId, channel))
        {
            usbDevice.Channels.Add(channel);
            Device.TesterType = @event.TesterType;
            DeviceStatus.TesterType = @event.TesterType;
            // Runs for every newly registered channel, passing the tester type this event carries.
            await _discovery.StartAsync(@event.TesterType).ConfigureAwait(false);
            _logger.LogDebug("Added Channel. ChannelId : {ChannelId}", @event.ConnectionId);
        }
        else
        {
            _logger.LogError("Could not add Channel to ChannelMap. Channel: {ConnectionId}",
                @event.ConnectionId);
        }
    }

    /// <summary>
    /// The channel is taken out of the map first. If its device path is then unknown, the method
    /// returns without touching any device list or the overview.
    /// </summary>
    private Task HandleAsync(ChannelRemovedDto @event)
    {
        if (_channels.TryRemove(@event.ConnectionId, out var channel))
        {
            if (!_usbDevices.TryGetValue(@event.Path, out var device))
            {
                _logger.LogError("Could not find Path. Requested Path: {Path}", @event.Path);
                return CompletedTaskAsync(@event);
            }

            device.Channels.Remove(channel);
            channel.Dispose();
            SyncChannelOverview(device);
            _logger.LogDebug("Removed Channel. ChannelId : {ChannelId}", @event.ConnectionId);
            return CompletedTaskAsync(@event);
        }
        else
        {
            _logger.LogError("Could not remove Channel from ChannelMap. Channel: {ChannelId}",
                @event.ConnectionId);
        }

        return CompletedTaskAsync(@event);
    }

    /// <summary>
    /// Both the channel and its device must be known before any state is changed. Otherwise the
    /// message is logged and published unchanged.
    /// </summary>
    private Task HandleAsync(ConnectionStateChangedDto @event)
    {
        if (!_channels.TryGetValue(@event.ConnectionId, out var channel))
        {
            _logger.LogError("Could not find Channel. Event: {@Event}", @event);
            return CompletedTaskAsync(@event);
        }

        if (!_usbDevices.TryGetValue(@event.Path, out var device))
        {
            _logger.LogError("Could not find Path. Requested Path: {Path}", @event.Path);
            return CompletedTaskAsync(@event);
        }

        channel.States = @event.States;
        channel.DetectionFinished = @event.DetectionFinished;
        // True as soon as any channel is registered, whatever state the channels are in.
        DeviceStatus.IsAvailable = _channels.Values.Any();
        SyncChannelOverview(device);
        _logger.LogInformation("Changed Connection State for Channel. ChannelId: {ChannelId}, State: {State}",
            @event.ConnectionId, @event.States);

        return CompletedTaskAsync(@event);
    }

    /// <summary>
    /// Copies the board details onto the channel, then pushes board type and firmware version to
    /// the live connection in that order. If GetConnection or either call throws, the exception
    /// reaches the queue loop's catch and the message is not published.
    /// </summary>
    private async Task HandleAsync(BoardInfoChangedDto @event)
    {
        if (_channels.TryGetValue(@event.ConnectionId, out var channel))
        {
            channel.ChannelType = @event.BoardType.ToString();
            channel.BoardId = @event.BoardId;
            channel.BoardVersion = @event.BoardVersion;
            channel.FirmwareDate = @event.FirmwareDate;
            channel.FirmwareVersion = @event.FirmwareVersion;
            _logger.LogDebug("Added BoardInfo for Channel Channel. ChannelId: {ChannelId}", @event.ConnectionId);
            var connection = _connectionCollection.GetConnection(@event.ConnectionId);
            await connection.SetBoardTypeAsync(@event.BoardType).ConfigureAwait(false);
            await connection.SetFirmwareVersionAsync(@event.FirmwareVersion).ConfigureAwait(false);
        }
        else
        {
            _logger.LogError("Could not find Channel. Event: {@Event}",
                @event);
        }

        _handledSubject.OnNext(@event);
    }

    /// <summary>
    /// An unknown channel is ignored without logging, but the message is still published.
    /// </summary>
    private Task HandleAsync(RxDataChanged @event)
    {
        if (_channels.TryGetValue(@event.ConnectionId, out var channel))
        {
            channel.RxDataChange(@event);
        }

        return CompletedTaskAsync(@event);
    }

    /// <summary>
    /// Same pattern as the receive side: unknown channels are skipped silently and the message is
    /// still published.
    /// </summary>
    private Task HandleAsync(TxDataChanged @event)
    {
        if (_channels.TryGetValue(@event.ConnectionId, out var channel))
        {
            channel.TxDataChange(@event);
        }

        return CompletedTaskAsync(@event);
    }

    /// <summary>
    /// Needs both the channel and its device. The cell tag and inserted flag are set before the
    /// overview is recomputed, so the inserted-cell count includes this cell.
    /// </summary>
    private Task HandleAsync(CellInsertedDto @event)
    {
        if (!_channels.TryGetValue(@event.ConnectionId, out var channel))
        {
            _logger.LogError("Could not find Channel. Event: {@Event}",
                @event);
            return CompletedTaskAsync(@event);
        }

        if (!_usbDevices.TryGetValue(@event.Path, out var device))
        {
            _logger.LogError("Could not find Path. Requested Path: {Path}", @event.Path);
            return CompletedTaskAsync(@event);
        }

        channel.CellTag = @event.CellTag;
        channel.IsCellInserted = true;
        _logger.LogDebug("Cell inserted for Channel Channel. ChannelId: {ChannelId}, CellTag: {CellTag}",
            @event.ConnectionId, @event.CellTag);
        SyncChannelOverview(device);

        return CompletedTaskAsync(@event);
    }

    /// <summary>
    /// Shared ending for the synchronous handlers: publishes the message, then returns an already
    /// completed task.
    /// </summary>
    private Task CompletedTaskAsync(IDto @event)
    {
        _handledSubject.OnNext(@event);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Unlike the other handlers, an unknown channel or path returns without logging or publishing.
    /// Observers of HandledDto therefore see nothing for such a removal.
    /// </summary>
    private Task HandleAsync(CellRemovedDto @event)
    {
        if (!_channels.TryGetValue(@event.ConnectionId, out var channel))
        {
            return Task.CompletedTask;
        }

        if (!_usbDevices.TryGetValue(@event.Path, out var device))
        {
            return Task.CompletedTask;
        }

        channel.CellTag = string.Empty;
        channel.IsCellInserted = false;
        _logger.LogDebug("Cell removed from Channel Channel. ChannelId: {ChannelId}",
            @event.ConnectionId);
        SyncChannelOverview(device);
        _handledSubject.OnNext(@event);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Keeps a fixed-length rolling window. The newest value is appended, then the first element is
    /// removed, so the count never changes. For a List, [1,2,3] plus 4 gives [2,3,4]. An empty list
    /// stays empty, because the value just added is also the first one removed.
    /// </summary>
    private void UpdateList(decimal value, ICollection<decimal> list)
    {
        list.Add(value);
        list.Remove(list.First());
    }

    /// <summary>
    /// The three channel counts come only from the given device's channels, while
    /// ConnectedUsbDevices counts every device. With several devices, the overview therefore shows
    /// the counts of the device touched most recently.
    /// </summary>
    private void SyncChannelOverview(UsbDevice device)
    {
        Device.ChannelOverview.ChannelsProcessing = device.Channels.Count(item =>
            item.States == UsbConnectionStates.Processing);
        Device.ChannelOverview.ChannelsWithoutHardware = device.Channels.Count(item =>
            item.States == UsbConnectionStates.NoHardware);
        Device.ChannelOverview.ChannelsWithInsertedCells = device.Channels.Count(item =>
            item.IsCellInserted);
        Device.ChannelOverview.ConnectedUsbDevices = _usbDevices.Count;
    }

    /// <summary>
    /// Loops until the channel's writer is completed and drained. Messages are awaited one after
    /// another, which keeps all handler state changes sequential.
    /// </summary>
    private async Task ProcessQueueAsync()
    {
        _logger.LogDebug("Start Processing Queue for Type: {Type}", GetType().Name);
        while (await _messageChannel.Reader.WaitToReadAsync().ConfigureAwait(false))
        {
            try
            {
                // Only this loop reads, so an item is available after WaitToReadAsync returns
                // true.
                var item = await _messageChannel.Reader.ReadAsync().ConfigureAwait(false);
                IDto message = item;
                await ProcessMessageAsync(message).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error processing queue");
            }
        }

        _logger.LogDebug("Stopped Processing for Type: {Type}", GetType().Name);
    }

    /// <summary>
    /// Forwards messages from the connection collection into the bounded queue until that source
    /// reports no more data.
    /// </summary>
    private async Task ProcessChannelConnectionAsync()
    {
        _logger.LogDebug("Start Processing ChannelConnection for Type: {Type}", GetType().Name);
        while (await _connectionCollection.WaitToReadAsync(CancellationToken.None).ConfigureAwait(false))
        {
            try
            {
                var item = await _connectionCollection.ReadAsync(CancellationToken.None).ConfigureAwait(false);
                IDto message = item;
                // Waits while the queue is full, which slows the connection collection instead of
                // losing messages.
                await _messageChannel.Writer.WriteAsync(message).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error processing channel connection");
            }
        }

        _logger.LogDebug("Stopped Processing ChannelConnection for Type: {Type}", GetType().Name);
    }

    /// <summary>
    /// An invalid ServerUri makes the Uri constructor throw. The queue loop then logs the error,
    /// leaves the status unchanged and does not publish. Otherwise the status copies whatever
    /// discovery reports after connecting.
    /// </summary>
    private async Task HandleAsync(ServerConnectDto @event)
    {
        await _discovery.ServerConnectedAsync(new Uri(@event.ServerUri), @event.DeviceAlias).ConfigureAwait(false);
        DeviceStatus.ConnectedServer = _discovery.ConnectedServer;
        DeviceStatus.IsConnectedToServer = _discovery.IsConnectedToServer;
        DeviceStatus.DeviceAlias = @event.DeviceAlias;
        _handledSubject.OnNext(@event);
    }

    /// <summary>
    /// After disconnecting, the status again copies discovery's own values, and the alias is set to
    /// a fixed marker.
    /// </summary>
    private async Task HandleAsync(ServerDisconnectDto @event)
    {
        await _discovery.ServerDisconnectAsync().ConfigureAwait(false);
        DeviceStatus.ConnectedServer = _discovery.ConnectedServer;
        DeviceStatus.IsConnectedToServer = _discovery.IsConnectedToServer;
        DeviceStatus.DeviceAlias = "Disconnected";
        _handledSubject.OnNext(@event);
    }

    /// <summary>
    /// Only stores the latest values for the one-second timer to record. If several updates arrive
    /// between ticks, only the last one enters the history.
    /// </summary>
    private Task HandleAsync(UtilisationChangedDto @event)
    {
        _cpuTemperature = @event.CpuTemperature;
        _cpuUtilisation = @event.CpuUtilisation;
        _ramUtilisation = @event.RamUtilisation;
        _hddUtilisation = @event.HddUtilisation;
        return CompletedTaskAsync(@event);
    }

    /// <summary>
    /// An unknown channel returns without publishing. Otherwise the flag is set before the
    /// connection is told, so ChannelsStatus already shows the channel as initialized while that
    /// call runs.
    /// </summary>
    private async Task HandleAsync(ChannelInitializedDto @event)
    {
        if (!_channels.TryGetValue(@event.ConnectionId, out var channel)) return;
        channel.HardwareInitialized = true;
        var connection = _connectionCollection.GetConnection(@event.ConnectionId);
        await connection.SetHardwareInitializedAsync().ConfigureAwait(false);
        _handledSubject.OnNext(@event);
    }

    /// <summary>
    /// Stores or replaces the channel's saved state for this header.
    /// GetHeaderPayloadStateForChannel later replays those saved pairs.
    /// </summary>
    private Task HandleAsync(HeaderPayloadToStateDto @event)
    {
        if (!_channels.TryGetValue(@event.ConnectionId, out var channel))
        {
            _logger.LogError("Could not find Channel. Event: {@Event}",
                @event);
            return CompletedTaskAsync(@event);
        }

        channel.AddOrChangeState(@event.Header, @event.Payload);
        return CompletedTaskAsync(@event);
    }

    /// <summary>
    /// A reset also marks the hardware as initialized, then asks the connection to refresh its
    /// display. An unknown channel returns without publishing.
    /// </summary>
    private async Task HandleAsync(ChannelResettedDto @event)
    {
        if (!_channels.TryGetValue(@event.ConnectionId, out var channel)) return;
        channel.HardwareInitialized = true;
        var connection = _connectionCollection.GetConnection(@event.ConnectionId);
        await connection.UpdateDisplayAsync().ConfigureAwait(false);
        _handledSubject.OnNext(@event);
    }

    /// <summary>
    /// Pattern-matches the runtime type against each case in turn and returns the handler's task,
    /// so the queue loop awaits it to completion before reading the next message.
    /// </summary>
    private Task ProcessMessageAsync(IDto message)
    {
        _logger.LogTrace("Processing Message {@Message}", message);
        switch (message)
        {
            case BoardInfoChangedDto boardInfoChangedDto:
                return HandleAsync(boardInfoChangedDto);
            case CellInsertedDto insertedEvent:
                return HandleAsync(insertedEvent);
            case CellRemovedDto removedEvent:
                return HandleAsync(removedEvent);
            case ChannelAddedDto addedEvent:
                return HandleAsync(addedEvent);
            case ChannelRemovedDto removedEvent:
                return HandleAsync(removedEvent);
            case ConnectionStateChangedDto connectionEvent:
                return HandleAsync(connectionEvent);
            case UsbDeviceAddedDto addedEvent:
                return HandleAsync(addedEvent);
            case UsbDeviceRemovedDto removedEvent:
                return HandleAsync(removedEvent);
            case RxDataChanged rxDataChanged:
                return HandleAsync(rxDataChanged);
            case TxDataChanged txDataChanged:
                return HandleAsync(txDataChanged);
            case ServerConnectDto serverConnectDto:
                return HandleAsync(serverConnectDto);
            case ServerDisconnectDto serverDisconnectDto:
                return HandleAsync(serverDisconnectDto);
            case UtilisationChangedDto utilisationChangedDto:
                return HandleAsync(utilisationChangedDto);
            case ChannelInitializedDto messageInitializedEvent:
                return HandleAsync(messageInitializedEvent);
            case HeaderPayloadToStateDto headerPayloadStateEvent:
                return HandleAsync(headerPayloadStateEvent);
            case ChannelResettedDto channelResettedEvent:
                return HandleAsync(channelResettedEvent);
        }

        // Messages of any other type are only logged and are not published on HandledDto.
        _logger.LogWarning("Unhandled Message in InternalDevice : {@Message}", message);
        return Task.CompletedTask;
    }
}
